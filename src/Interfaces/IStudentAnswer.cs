/*
 * Property shape of a student's response within one attempt, holding either a selected answer
 * option or free text.
 */
using Models;

namespace DataLayer.Interfaces;

public interface IStudentAnswer
{
    Guid Id { get; set; }
    Guid AttemptId { get; set; }
    Guid QuestionId { get; set; }
    Guid? SelectedAnswerId { get; set; }
    string? FreeTextAnswer { get; set; }
    bool? IsCorrect { get; set; }
    TestAttempt Attempt { get; set; }
    Question Question { get; set; }
    Answer? SelectedAnswer { get; set; }
}
