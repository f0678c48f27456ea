/*
 * Adds an instructor for a new user and checks that the instructor gets an id of its own, is found
 * by user, and stays readable but inactive after delete.
 */
using DataLayer.Services;
using Models;

namespace DataLayer.Tests;

public class InstructorRepositoryTests : TestDb
{
    [Fact]
    public async Task Points_an_instructor_at_a_user_and_deactivates_on_delete()
    {
        var instructors = new InstructorRepository(Context, Log<InstructorRepository>());
        var user = await AddUserAsync();
        var instructor = await instructors.AddAsync(new Instructor { UserId = user.Id, Rating = 4.75m });

        Assert.NotEqual(user.Id, instructor.Id);
        Assert.Equal(instructor.Id, Assert.Single(await instructors.GetByUserIdAsync(user.Id)).Id);

        Assert.True(await instructors.DeleteAsync(instructor.Id));
        Assert.False((await instructors.GetByIdAsync(instructor.Id)).IsActive);
    }
}
