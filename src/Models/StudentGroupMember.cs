/*
 * Places one student in one group with a status string and a role string; optional ids record who
 * added, approved and removed the member, each with its own user navigation.
 */
namespace Models;

/// <summary>
/// A student's membership of a group.
/// </summary>
public class StudentGroupMember : BaseEntity
{
    public Guid StudentGroupId { get; set; }
    public Guid StudentId { get; set; }
    public string Status { get; set; } = string.Empty;
    public string Role { get; set; } = string.Empty;
    public Guid? AddedBy { get; set; }
    public Guid? ApprovedBy { get; set; }
    public Guid? RemovedBy { get; set; }
    public StudentGroup StudentGroup { get; set; } = null!;
    public User Student { get; set; } = null!;
    public User? AddedByUser { get; set; }
    public User? ApprovedByUser { get; set; }
    public User? RemovedByUser { get; set; }
}
