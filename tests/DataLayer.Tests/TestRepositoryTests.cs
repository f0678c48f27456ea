/*
 * Tests TestRepository against the TestDb context. It adds one test with every field set and one
 * plain test through AddTestAsync, checks that each field lookup finds them, then deletes the
 * first one.
 */
using DataLayer.Services;
using Models;

namespace DataLayer.Tests;

public class TestRepositoryTests : TestDb
{
    [Fact]
    public async Task Finds_tests_by_their_fields_and_deactivates_on_delete()
    {
        var tests = new TestRepository(Context, Log<TestRepository>());
        var module = await AddModuleAsync(await AddCourseAsync());
        // Marks and duration are drawn from 1000 up to int.MaxValue, so the single-match
        // assertions on them are unlikely to see rows from other tests.
        var timed = (await tests.AddAsync(new Test
        {
            ModuleId = module.Id, Title = Unique("test"), Description = Unique("about"),
            TotalMarks = Random.Shared.Next(1000, int.MaxValue), DurationMinutes = Random.Shared.Next(1000, int.MaxValue),
            CreatedAt = Second()
        }))!;
        var untimed = await AddTestAsync(module);

        Assert.Equal(2, (await tests.GetByModuleIdAsync(module.Id)).Count());
        Assert.Single(await tests.GetByTitleAsync(timed.Title));
        Assert.Single(await tests.GetByDescriptionAsync(timed.Description!));
        Assert.Single(await tests.GetByTotalMarksAsync(timed.TotalMarks));
        Assert.Single(await tests.GetByDurationMinutesAsync(timed.DurationMinutes));
        // The assertion expects a null duration query to match the test added by AddTestAsync.
        Assert.Contains(await tests.GetByDurationMinutesAsync(null), t => t.Id == untimed.Id);
        Assert.Contains(await tests.GetByCreatedAtAsync(timed.CreatedAt), t => t.Id == timed.Id);

        Assert.True(await tests.DeleteAsync(timed.Id));
        // Delete is soft: the row is still found by id, with IsActive false.
        Assert.False((await tests.GetByIdAsync(timed.Id))!.IsActive);
        Assert.DoesNotContain(await tests.GetAllAsync(), t => t.Id == timed.Id);
    }
}
