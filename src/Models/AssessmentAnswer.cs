namespace Models;

/// <summary>
/// A student's answer to one question within a test attempt.
/// </summary>
public class AssessmentAnswer : BaseEntity
{
    public Guid TestAttemptId { get; set; }
    public Guid QuestionId { get; set; }
    public string QuestionType { get; set; } = string.Empty;
    public decimal MarksObtained { get; set; }
    public decimal AIScore { get; set; }
    public Guid? GradedBy { get; set; }
    public TestAttempt TestAttempt { get; set; } = null!;
    public Question Question { get; set; } = null!;
    public User? Grader { get; set; }
}
