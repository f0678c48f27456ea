/*
 * One student's attempt at a test under an enrollment. Score is nullable and sits beside a
 * MaxScore and a stored ScorePercent; no code here derives one from the others. GradedBy and
 * Grader name an optional grading user.
 */
using DataLayer.Interfaces;

namespace Models;

/// <summary>
/// One student's attempt at a test.
/// </summary>
public class TestAttempt : BaseEntity, ITestAttempt
{
    public Guid TestId { get; set; }
    public Guid StudentId { get; set; }
    public Guid EnrollmentId { get; set; }
    public DateTime AttemptDate { get; set; }
    public string Status { get; set; } = string.Empty;
    public int? Score { get; set; }
    public int MaxScore { get; set; }
    public decimal ScorePercent { get; set; }
    public bool IsCompleted { get; set; }
    public Guid? GradedBy { get; set; }
    public Test Test { get; set; } = null!;
    public User Student { get; set; } = null!;
    public Enrollment Enrollment { get; set; } = null!;
    public User? Grader { get; set; }
}
