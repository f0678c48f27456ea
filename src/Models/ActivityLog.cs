/*
 * Records one system event, optionally tied to a user and to an entity by type name and id.
 */
namespace Models;

/// <summary>
/// One logged system event.
/// </summary>
public class ActivityLog
{
    public Guid Id { get; set; }
    public Guid? UserId { get; set; }
    public string EventType { get; set; } = string.Empty;
    public string? EntityType { get; set; }
    public Guid? EntityId { get; set; }
    public DateTime CreatedAt { get; set; }
}
