/*
 * A named group of students, created by one user, that may be tied to a course, a module and an
 * instructor. IsPublic and the archive flag with its time describe its state, and Members lists
 * its memberships.
 */
namespace Models;

/// <summary>
/// A group of students.
/// </summary>
public class StudentGroup : BaseEntity
{
    public string Name { get; set; } = string.Empty;
    public string GroupType { get; set; } = string.Empty;
    public Guid? CourseId { get; set; }
    public Guid? ModuleId { get; set; }
    public Guid CreatedBy { get; set; }
    public Guid? InstructorId { get; set; }
    public bool IsPublic { get; set; }
    public bool IsArchived { get; set; }
    public DateTime? ArchivedAt { get; set; }
    public Course? Course { get; set; }
    public Module? Module { get; set; }
    public User Creator { get; set; } = null!;
    public Instructor? Instructor { get; set; }
    public ICollection<StudentGroupMember> Members { get; set; } = new List<StudentGroupMember>();
}
