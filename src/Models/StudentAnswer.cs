/*
 * One response in an attempt, holding an optional selected option, optional free text, a nullable
 * IsCorrect and decimal marks. It does not derive from BaseEntity, so it has no IsActive flag or
 * timestamps.
 */
using DataLayer.Interfaces;

namespace Models;

/// <summary>
/// One response to a question in an attempt.
/// </summary>
public class StudentAnswer : IStudentAnswer
{
    public Guid Id { get; set; }
    public Guid AttemptId { get; set; }
    public Guid QuestionId { get; set; }
    public Guid? SelectedAnswerId { get; set; }
    public string? FreeTextAnswer { get; set; }
    public bool? IsCorrect { get; set; }
    public decimal MarksObtained { get; set; }
    public TestAttempt Attempt { get; set; } = null!;
    public Question Question { get; set; } = null!;
    public Answer? SelectedAnswer { get; set; }
}
