/*
 * Tests the user repository against the shared database: adding a user with a role, updating,
 * looking up by each column, soft deletion on delete, and finding a user by phone number in either
 * local or +44 form. Unique names and random numbers keep these rows from colliding with other
 * tests' data.
 */
using DataLayer.Services;
using Models;

namespace DataLayer.Tests;

public class UserRepositoryTests : TestDb
{
    private UserRepository Users => new(Context, Log<UserRepository>());

    [Fact]
    public async Task Adds_reads_updates_finds_and_only_deactivates_on_delete()
    {
        var role = await new RoleRepository(Context, Log<RoleRepository>()).AddAsync(new Role { Name = Unique("role") });
        var user = await Users.AddAsync(new User
        {
            UserName = Unique("user"), Email = Unique("mail"), RoleId = role.Id, CreatedAt = Second()
        });

        // GetAllAsync loads each user's Role, so the role name can be read through the navigation
        // property.
        Assert.Equal(role.Name, (await Users.GetAllAsync()).Single(u => u.Id == user.Id).Role.Name);
        user.Email = Unique("changed");
        user.LastLoginAt = Second(1);
        await Users.UpdateAsync(user);
        Assert.Equal(user.Email, (await Users.GetByIdAsync(user.Id))!.Email);

        Assert.Single(await Users.GetByUserNameAsync(user.UserName));
        Assert.Single(await Users.GetByEmailAsync(user.Email));
        Assert.Single(await Users.GetByRoleIdAsync(role.Id));
        // Contains is used instead of Single because other users in the shared database may share
        // the same timestamp.
        Assert.Contains(await Users.GetByCreatedAtAsync(user.CreatedAt), u => u.Id == user.Id);
        Assert.Contains(await Users.GetByLastLoginAtAsync(user.LastLoginAt), u => u.Id == user.Id);
        var neverLoggedIn = await AddUserAsync();
        // Passing null selects users with no LastLoginAt, so the user given a login time above is
        // excluded.
        Assert.Contains(await Users.GetByLastLoginAtAsync(null), u => u.Id == neverLoggedIn.Id);
        Assert.DoesNotContain(await Users.GetByLastLoginAtAsync(null), u => u.Id == user.Id);

        // Delete returns true, yet the row stays readable by id with IsActive set to false.
        Assert.True(await Users.DeleteAsync(user.Id));
        Assert.False((await Users.GetByIdAsync(user.Id))!.IsActive);
        Assert.Contains(await Users.GetByIsActiveAsync(false), u => u.Id == user.Id);
        Assert.DoesNotContain(await Users.GetByIsActiveAsync(true), u => u.Id == user.Id);
    }

    [Fact]
    public async Task Finds_an_active_user_by_phone_number_in_local_or_international_form()
    {
        var local = "0" + Random.Shared.NextInt64(1_000_000_000, 9_999_999_999);
        var stored = await AddUserAsync(local);
        // The number is stored as 0 followed by ten digits; the lookup swaps the leading 0 for +44
        // and still finds it.
        Assert.Equal(stored.Id, (await Users.GetByPhoneNumberAsync("+44" + local[1..]))!.Id);

        var international = "+44" + Random.Shared.NextInt64(1_000_000_000, 9_999_999_999);
        var withPlus = await AddUserAsync(international);
        // The number is stored with +44 and found when queried without the plus sign.
        Assert.Equal(withPlus.Id, (await Users.GetByPhoneNumberAsync(international[1..]))!.Id);

        var digits = Random.Shared.Next(10_000_000, 99_999_999).ToString();
        await AddUserAsync("0" + digits);
        // The query and the stored number end with the same eight digits but differ in length;
        // null shows that the match is not made on a trailing suffix.
        Assert.Null(await Users.GetByPhoneNumberAsync("07" + digits));

        await Users.DeleteAsync(withPlus.Id);
        // After soft deletion, even the exact stored number no longer matches, because only active
        // users are found.
        Assert.Null(await Users.GetByPhoneNumberAsync(international));
    }
}
