namespace Models;

/// <summary>
/// An announcement sent to a student group.
/// </summary>
public class GroupAnnouncement
{
    public Guid Id { get; set; }
    public Guid StudentGroupId { get; set; }
    public Guid SenderUserId { get; set; }
    public StudentGroup StudentGroup { get; set; } = null!;
    public User SenderUser { get; set; } = null!;
}
