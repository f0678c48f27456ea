/*
 * Adds a question of a unique type to a new test, sets its marks, and checks each finder, then
 * that delete leaves it readable by id as inactive but out of the full list.
 */
using DataLayer.Services;

namespace DataLayer.Tests;

public class QuestionRepositoryTests : TestDb
{
    [Fact]
    public async Task Finds_questions_by_test_text_type_and_marks_and_leaves_a_deleted_one_out_of_the_list()
    {
        var questions = new QuestionRepository(Context, Log<QuestionRepository>());
        var test = await AddTestAsync(await AddModuleAsync(await AddCourseAsync()));
        var question = await AddQuestionAsync(test, Unique("type"));
        // Marks from 1000 upward make it unlikely that another question has the same value, which
        // the single-result marks lookup needs.
        question.Marks = Random.Shared.Next(1000, int.MaxValue);
        await questions.UpdateAsync(question);

        Assert.Equal(question.Id, Assert.Single(await questions.GetByTestIdAsync(test.Id)).Id);
        Assert.Single(await questions.GetByQuestionTextAsync(question.QuestionText));
        Assert.Single(await questions.GetByQuestionTypeAsync(question.QuestionType));
        Assert.Single(await questions.GetByMarksAsync(question.Marks));
        Assert.Contains(await questions.GetAllAsync(), q => q.Id == question.Id);

        Assert.True(await questions.DeleteAsync(question.Id));
        Assert.False((await questions.GetByIdAsync(question.Id)).IsActive);
        Assert.DoesNotContain(await questions.GetAllAsync(), q => q.Id == question.Id);
    }
}
