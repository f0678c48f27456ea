/*
 * A message queued for one user within a client, with an optional related entity, course and
 * schedule time; IsSent, SentAt, MessageSid and Error record the outcome of sending.
 */
namespace Models;

/// <summary>
/// A queued WhatsApp message; it is retried until Attempts reaches MaxAttempts.
/// </summary>
public class WhatsAppNotification : BaseEntity
{
    public Guid ClientInformationId { get; set; }
    public Guid UserId { get; set; }
    public string Type { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string Message { get; set; } = string.Empty;
    public string? RelatedEntityType { get; set; }
    public Guid? RelatedEntityId { get; set; }
    public Guid? CourseId { get; set; }
    public string? CourseName { get; set; }
    public DateTime? ScheduledAt { get; set; }
    public bool IsSent { get; set; }
    public DateTime? SentAt { get; set; }
    public string? MessageSid { get; set; }
    public string? Error { get; set; }
    public int Attempts { get; set; }
    /// <summary>
    /// Defaults to three, so a row added without a value allows three attempts; Attempts itself
    /// starts at zero.
    /// </summary>
    public int MaxAttempts { get; set; } = 3;
    public User User { get; set; } = null!;
}
