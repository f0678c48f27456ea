/*
 * Tests UserProfileRepository through its interface. A profile is added for a new user and found
 * by each text field. On delete, the profile stays readable by id with IsActive false.
 */
using DataLayer.Interfaces;
using DataLayer.Services;
using Models;

namespace DataLayer.Tests;

public class UserProfileRepositoryTests : TestDb
{
    [Fact]
    public async Task Keys_a_profile_by_its_user_finds_it_by_each_field_and_deactivates_on_delete()
    {
        IUserProfileRepository profiles = new UserProfileRepository(Context, Log<UserProfileRepository>());
        var user = await AddUserAsync();
        await profiles.AddAsync(new UserProfile
        {
            UserId = user.Id, FirstName = Unique("first"), LastName = Unique("last"), Bio = Unique("bio"),
            ProfileImageUrl = $"https://img.example/{Guid.NewGuid()}.png"
        });

        // The profile is read back using user.Id, so profiles are keyed by their owning user
        // rather than by a separate id.
        var profile = await profiles.GetByIdAsync(user.Id);
        Assert.Equal(user.Id, profile!.UserId);
        Assert.Single(await profiles.GetByFirstNameAsync(profile.FirstName));
        Assert.Single(await profiles.GetByLastNameAsync(profile.LastName));
        Assert.Single(await profiles.GetByBioAsync(profile.Bio!));
        Assert.Single(await profiles.GetByProfileImageUrlAsync(profile.ProfileImageUrl));

        Assert.True(await profiles.DeleteAsync(user.Id));
        Assert.False((await profiles.GetByIdAsync(user.Id))!.IsActive);
    }
}
