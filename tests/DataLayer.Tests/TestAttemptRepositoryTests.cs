/*
 * Tests attempts by one student on one test. The first case scores and completes one attempt and
 * leaves another unscored, checks the finders, that a null score finds only the unscored one, and
 * soft delete. The second checks that the in-progress lookup skips a completed attempt and a
 * deleted one.
 */
using DataLayer.Services;

namespace DataLayer.Tests;

public class TestAttemptRepositoryTests : TestDb
{
    /// <summary>
    /// A new repository per access, all over the test's shared context.
    /// </summary>
    private TestAttemptRepository Attempts => new(Context, Log<TestAttemptRepository>());

    [Fact]
    public async Task Finds_a_students_attempts_by_their_fields_and_deactivates_on_delete()
    {
        var course = await AddCourseAsync();
        var test = await AddTestAsync(await AddModuleAsync(course));
        var enrollment = await AddEnrollmentAsync(course, await AddUserAsync());
        var scored = await AddAttemptAsync(test, enrollment, "Completed");
        scored.Score = 8;
        scored.IsCompleted = true;
        await Attempts.UpdateAsync(scored);
        var unscored = await AddAttemptAsync(test, enrollment);

        Assert.Equal(2, (await Attempts.GetByTestIdAsync(test.Id)).Count());
        // Each attempt found by student must come with its test loaded, since the title is read
        // through Test.
        Assert.All(await Attempts.GetByStudentIdAsync(enrollment.StudentId), a => Assert.Equal(test.Title, a.Test.Title));
        Assert.Contains(await Attempts.GetByAttemptDateAsync(scored.AttemptDate), a => a.Id == scored.Id);
        Assert.Contains(await Attempts.GetByScoreAsync(8), a => a.Id == scored.Id);
        var unscoredFound = (await Attempts.GetByScoreAsync(null)).Select(a => a.Id).ToList();
        Assert.Contains(unscored.Id, unscoredFound);
        Assert.DoesNotContain(scored.Id, unscoredFound);
        Assert.Contains(await Attempts.GetByIsCompletedAsync(true), a => a.Id == scored.Id);

        Assert.True(await Attempts.DeleteAsync(scored.Id));
        Assert.False((await Attempts.GetByIdAsync(scored.Id))!.IsActive);
    }

    [Fact]
    public async Task Finds_the_active_attempt_in_progress_until_it_is_finished_or_deleted()
    {
        var course = await AddCourseAsync();
        var test = await AddTestAsync(await AddModuleAsync(course));
        var enrollment = await AddEnrollmentAsync(course, await AddUserAsync());
        var finished = await AddAttemptAsync(test, enrollment);
        var deleted = await AddAttemptAsync(test, enrollment);

        finished.Status = "Completed";
        await Attempts.UpdateAsync(finished);
        // Both attempts started in progress; once one is completed, the other is the one found.
        Assert.Equal(deleted.Id, (await Attempts.GetInProgressAttemptAsync(enrollment.StudentId, test.Id))!.Id);

        await Attempts.DeleteAsync(deleted.Id);
        // After the delete no attempt is left in progress.
        Assert.Null(await Attempts.GetInProgressAttemptAsync(enrollment.StudentId, test.Id));
    }
}
