/*
 * Exercises the assessment answer repository. Adds stamp both timestamps. Lookups by attempt, by
 * question, by attempt and question, and by attempt and type skip deactivated rows, while the id
 * lookup still returns them as inactive. A failed add is rethrown, and an unknown delete returns
 * false.
 */
using DataLayer.Services;
using Microsoft.EntityFrameworkCore;
using Models;

namespace DataLayer.Tests;

public class AssessmentAnswerRepositoryTests : TestDb
{
    [Fact]
    public async Task Stamps_and_finds_an_attempts_answers_leaving_deleted_ones_to_the_id_lookup()
    {
        var answers = new AssessmentAnswerRepository(Context, Log<AssessmentAnswerRepository>());
        var course = await AddCourseAsync();
        var test = await AddTestAsync(await AddModuleAsync(course));
        var attempt = await AddAttemptAsync(test, await AddEnrollmentAsync(course, await AddUserAsync()));
        var essay = await AddQuestionAsync(test, "Essay");
        var choice = await AddQuestionAsync(test);
        var written = await answers.AddAsync(new AssessmentAnswer { TestAttemptId = attempt.Id, QuestionId = essay.Id, QuestionType = "Essay" });
        var picked = await answers.AddAsync(new AssessmentAnswer { TestAttemptId = attempt.Id, QuestionId = choice.Id, QuestionType = "MultipleChoice" });

        // AddAsync sets CreatedAt to the current UTC time, checked within a one-minute window, and
        // fills UpdatedAt too.
        Assert.InRange(written.CreatedAt, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
        Assert.NotNull(written.UpdatedAt);
        Assert.Equal(2, (await answers.GetByAttemptIdAsync(attempt.Id)).Count());
        Assert.Equal(written.Id, Assert.Single(await answers.GetByQuestionIdAsync(essay.Id)).Id);
        Assert.Equal(picked.Id, (await answers.GetByAttemptAndQuestionAsync(attempt.Id, choice.Id))!.Id);
        Assert.Equal(written.Id, Assert.Single(await answers.GetByAttemptAndTypeAsync(attempt.Id, "Essay")).Id);

        // After the delete, only the id lookup still returns the essay answer, now with IsActive
        // false; every other lookup drops it.
        Assert.True(await answers.DeleteAsync(written.Id));
        Assert.Equal(picked.Id, Assert.Single(await answers.GetByAttemptIdAsync(attempt.Id)).Id);
        Assert.Empty(await answers.GetByQuestionIdAsync(essay.Id));
        Assert.Null(await answers.GetByAttemptAndQuestionAsync(attempt.Id, essay.Id));
        Assert.Empty(await answers.GetByAttemptAndTypeAsync(attempt.Id, "Essay"));
        Assert.False((await answers.GetByIdAsync(written.Id))!.IsActive);
    }

    [Fact]
    public async Task Rethrows_a_failed_add_but_answers_false_for_an_unknown_delete()
    {
        var question = await AddQuestionAsync(await AddTestAsync(await AddModuleAsync(await AddCourseAsync())));
        // A separate context takes the failing add, so the entity left tracked after the failed
        // save does not break later saves on the shared Context.
        var answers = new AssessmentAnswerRepository(NewContext(), Log<AssessmentAnswerRepository>());

        // The random TestAttemptId matches no attempt, and the test expects the save to fail with
        // a DbUpdateException that AddAsync passes on.
        await Assert.ThrowsAsync<DbUpdateException>(() =>
            answers.AddAsync(new AssessmentAnswer { TestAttemptId = Guid.NewGuid(), QuestionId = question.Id }));
        // Deleting an id that does not exist returns false instead of throwing.
        Assert.False(await new AssessmentAnswerRepository(Context, Log<AssessmentAnswerRepository>()).DeleteAsync(Guid.NewGuid()));
    }
}
