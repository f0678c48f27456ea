/*
 * Checks that the answer repository lists a question's active options by DisplayOrder, picks out
 * the correct ones, hides a deleted option from each read checked, and matches options through
 * their question's type.
 */
using DataLayer.Services;
using Models;

namespace DataLayer.Tests;

public class AnswerRepositoryTests : TestDb
{
    [Fact]
    public async Task Lists_a_questions_active_options_in_order_with_the_correct_ones_and_its_type()
    {
        var answers = new AnswerRepository(Context, Log<AnswerRepository>());
        var question = await AddQuestionAsync(await AddTestAsync(await AddModuleAsync(await AddCourseAsync())), "TrueFalse");
        var second = await answers.AddAsync(new Answer { QuestionId = question.Id, AnswerText = "False", DisplayOrder = 2 });
        var first = await answers.AddAsync(new Answer { QuestionId = question.Id, AnswerText = "True", DisplayOrder = 1, IsCorrect = true });
        // The deleted option has the lowest DisplayOrder, 0, so it would head the list if it
        // stayed visible. The expected pair therefore proves the filter as well as the order.
        var removed = await answers.AddAsync(new Answer { QuestionId = question.Id, AnswerText = "Maybe", DisplayOrder = 0 });
        Assert.True(await answers.DeleteAsync(removed.Id));

        Assert.Equal([first.Id, second.Id], (await answers.GetByQuestionIdAsync(question.Id)).Select(a => a.Id));
        Assert.Equal(first.Id, Assert.Single(await answers.GetCorrectAnswersByQuestionIdAsync(question.Id)).Id);
        // Here the id lookup returns null for a deleted row rather than the inactive entity.
        Assert.Null(await answers.GetByIdAsync(removed.Id));
        Assert.Equal([first.Id, second.Id], (await answers.GetByQuestionTypeAsync(question.Id, "TrueFalse")).Select(a => a.Id));
        Assert.Empty(await answers.GetByQuestionTypeAsync(question.Id, "MultipleChoice"));
    }
}
