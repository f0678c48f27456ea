/*
 * An in-app notice for UserId within one client, with type, title, message, optional display
 * hints, a link, an optional related entity and read state.
 */
namespace Models;

/// <summary>
/// An in-app notification for one user.
/// </summary>
public class Notification : BaseEntity
{
    public Guid ClientInformationId { get; set; }
    public Guid UserId { get; set; }
    /// <summary>
    /// The optional user who caused the notice, reached through ActorUser; UserId, reached through
    /// User, is the recipient.
    /// </summary>
    public Guid? ActorUserId { get; set; }
    public string Type { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string Message { get; set; } = string.Empty;
    public string? Icon { get; set; }
    public string? Color { get; set; }
    public string? ActionUrl { get; set; }
    public string? RelatedEntityType { get; set; }
    public Guid? RelatedEntityId { get; set; }
    public string Priority { get; set; } = string.Empty;
    public bool IsRead { get; set; }
    public DateTime? ReadAt { get; set; }
    public ClientInformation ClientInformation { get; set; } = null!;
    public User User { get; set; } = null!;
    public User? ActorUser { get; set; }
}
