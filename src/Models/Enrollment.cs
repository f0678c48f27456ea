/*
 * Links one student user to one course, holding the enrollment time, a free-text status, and
 * decimal progress, final grade and average test score, beside a separate IsCompleted flag.
 */
using DataLayer.Interfaces;

namespace Models;

/// <summary>
/// One student's enrollment in one course.
/// </summary>
public class Enrollment : BaseEntity, IEnrollment
{
    public Guid CourseId { get; set; }
    public Guid StudentId { get; set; }
    public DateTime EnrolledAt { get; set; }
    public string Status { get; set; } = string.Empty;
    public decimal ProgressPercent { get; set; }
    public decimal FinalGrade { get; set; }
    public decimal AverageTestScore { get; set; }
    public bool IsCompleted { get; set; }
    public Course Course { get; set; } = null!;
    public User Student { get; set; } = null!;
}
