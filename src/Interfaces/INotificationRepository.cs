using Models;

namespace DataLayer.Interfaces;

/// <summary>
/// In-app notifications; WhatsApp messages are stored by a separate repository.
/// </summary>
public interface INotificationRepository : ICrudRepository<Notification>
{
    /// <summary>
    /// Gets notifications for a user
    /// </summary>
    Task<IEnumerable<Notification>> GetByUserIdAsync(Guid userId, int take = 20);
    
    /// <summary>
    /// Gets unread notifications for a user
    /// </summary>
    Task<IEnumerable<Notification>> GetUnreadByUserIdAsync(Guid userId);
    
    /// <summary>
    /// Gets the count of unread notifications for a user
    /// </summary>
    Task<int> GetUnreadCountAsync(Guid userId);
    
    /// <summary>
    /// Marks a single notification as read
    /// </summary>
    Task<bool> MarkAsReadAsync(Guid notificationId);
    
    /// <summary>
    /// Marks all notifications as read for a user
    /// </summary>
    Task<int> MarkAllAsReadAsync(Guid userId);
    
    /// <summary>
    /// Creates a notification for a specific user
    /// </summary>
    Task<Notification> CreateNotificationAsync(
        Guid clientInformationId,
        Guid userId,
        Guid? actorUserId,
        string type,
        string title,
        string message,
        string? icon,
        string? color,
        string? actionUrl,
        string? relatedEntityType,
        Guid? relatedEntityId,
        string priority = "Normal");
    
    /// <summary>
    /// Creates notifications for multiple users
    /// </summary>
    Task<int> CreateBulkNotificationsAsync(IEnumerable<Notification> notifications);
}
