namespace Models;

/// <summary>
/// A calendar event: personal, for a group or aimed at one user.
/// </summary>
public class CalendarEventItem : BaseEntity
{
    public string Title { get; set; } = string.Empty;
    public string? Description { get; set; }
    public string EventType { get; set; } = string.Empty;
    public string? Color { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime? EndDate { get; set; }
    public bool AllDay { get; set; }
    public Guid CreatedByUserId { get; set; }
    public Guid? StudentGroupId { get; set; }
    public Guid? TargetUserId { get; set; }
    public User CreatedByUser { get; set; } = null!;
    public StudentGroup? StudentGroup { get; set; }
    public User? TargetUser { get; set; }
}
