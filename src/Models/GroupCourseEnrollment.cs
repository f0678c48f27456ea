namespace Models;

/// <summary>
/// A whole student group enrolled in a course.
/// </summary>
public class GroupCourseEnrollment : BaseEntity
{
    public Guid StudentGroupId { get; set; }
    public Guid CourseId { get; set; }
    public DateTime EnrolledAt { get; set; }
    public StudentGroup StudentGroup { get; set; } = null!;
    public Course Course { get; set; } = null!;
}
