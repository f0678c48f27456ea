/*
 * Stores per-user notifications through an Entity Framework Core context and treats IsActive as
 * the delete flag: the reads skip inactive rows, and DeleteAsync only clears IsActive. Reads are
 * detached and ordered newest first. The mark-as-read, update and delete methods load tracked
 * entities and rely on change tracking when SaveChangesAsync runs. CreateNotificationAsync builds
 * an entity and hands it to AddAsync, while CreateBulkNotificationsAsync inserts a batch with a
 * single save. Exceptions are caught and logged, and the method returns null, false, 0 or an empty
 * sequence instead.
 */
using DataLayer.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Models;

namespace DataLayer.Services;

public class NotificationRepository : INotificationRepository
{
    private readonly OnlineEducationContext _context;
    private readonly ILogger<NotificationRepository> _logger;

    public NotificationRepository(OnlineEducationContext context, ILogger<NotificationRepository> logger)
    {
        _context = context;
        _logger = logger;
    }

    public async Task<Notification?> GetByIdAsync(Guid id)
    {
        try
        {
            // Returns null both for a missing id and for a soft-deleted notification.
            return await _context.Notifications
                .AsNoTrackingWithIdentityResolution()
                .FirstOrDefaultAsync(n => n.Id == id && n.IsActive);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetByIdAsync for Notification {Id}", id);
            return null;
        }
    }

    public async Task<IEnumerable<Notification>> GetAllAsync()
    {
        try
        {
            return await _context.Notifications
                .AsNoTrackingWithIdentityResolution()
                .Where(n => n.IsActive)
                .OrderByDescending(n => n.CreatedAt)
                .ToListAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetAllAsync for Notifications");
            return Enumerable.Empty<Notification>();
        }
    }

    /// <summary>
    /// take is applied after the newest-first ordering. With the default of 20, a user with 35
    /// active notifications gets the 20 most recent.
    /// </summary>
    public async Task<IEnumerable<Notification>> GetByUserIdAsync(Guid userId, int take = 20)
    {
        try
        {
            return await _context.Notifications
                .AsNoTrackingWithIdentityResolution()
                .Where(n => n.IsActive && n.UserId == userId)
                .OrderByDescending(n => n.CreatedAt)
                .Take(take)
                .ToListAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetByUserIdAsync for user {UserId}", userId);
            return Enumerable.Empty<Notification>();
        }
    }

    public async Task<IEnumerable<Notification>> GetUnreadByUserIdAsync(Guid userId)
    {
        try
        {
            return await _context.Notifications
                .AsNoTrackingWithIdentityResolution()
                .Where(n => n.IsActive && n.UserId == userId && !n.IsRead)
                .OrderByDescending(n => n.CreatedAt)
                .ToListAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetUnreadByUserIdAsync for user {UserId}", userId);
            return Enumerable.Empty<Notification>();
        }
    }

    public async Task<int> GetUnreadCountAsync(Guid userId)
    {
        try
        {
            // The count runs in the database, and no entities are loaded.
            return await _context.Notifications
                .CountAsync(n => n.IsActive && n.UserId == userId && !n.IsRead);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetUnreadCountAsync for user {UserId}", userId);
            return 0;
        }
    }

    public async Task<bool> MarkAsReadAsync(Guid notificationId)
    {
        try
        {
            // FindAsync returns an instance this context already tracks if there is one, and
            // otherwise queries the database. Either way, SaveChangesAsync picks up the changes
            // below. An inactive notification is treated like a missing one.
            var notification = await _context.Notifications.FindAsync(notificationId);
            if (notification == null || !notification.IsActive)
                return false;

            notification.IsRead = true;
            // ReadAt is overwritten even when the notification was already read, so a second call
            // moves the timestamp forward.
            notification.ReadAt = DateTime.UtcNow;
            notification.UpdatedAt = DateTime.UtcNow;

            await _context.SaveChangesAsync();
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in MarkAsReadAsync for Notification {Id}", notificationId);
            return false;
        }
    }

    public async Task<int> MarkAllAsReadAsync(Guid userId)
    {
        try
        {
            // One timestamp covers the batch, so every notification marked in this call gets
            // identical ReadAt and UpdatedAt values.
            var now = DateTime.UtcNow;
            var unreadNotifications = await _context.Notifications
                .Where(n => n.IsActive && n.UserId == userId && !n.IsRead)
                .ToListAsync();

            foreach (var notification in unreadNotifications)
            {
                notification.IsRead = true;
                notification.ReadAt = now;
                notification.UpdatedAt = now;
            }

            // A single save commits every change. With no unread rows nothing is written and the
            // method returns 0, which is also what a failure returns.
            await _context.SaveChangesAsync();
            return unreadNotifications.Count;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in MarkAllAsReadAsync for user {UserId}", userId);
            return 0;
        }
    }

    public async Task<Notification?> AddAsync(Notification entity)
    {
        try
        {
            // Only an empty Id is replaced, so an Id chosen by the caller is kept. CreatedAt and
            // UpdatedAt are always overwritten, whatever the caller set.
            if (entity.Id == Guid.Empty)
                entity.Id = Guid.NewGuid();

            entity.CreatedAt = DateTime.UtcNow;
            entity.UpdatedAt = DateTime.UtcNow;

            _context.Notifications.Add(entity);
            await _context.SaveChangesAsync();
            return entity;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in AddAsync for Notification");
            return null;
        }
    }

    public async Task<Notification?> UpdateAsync(Notification entity)
    {
        try
        {
            // Unlike the reads, this also finds inactive rows, so passing IsActive true
            // reactivates a notification.
            var existing = await _context.Notifications.FindAsync(entity.Id);
            if (existing == null)
                return null;

            // Only these five fields are copied from the argument. UserId, Type, Priority and the
            // other fields keep their stored values, and the tracked instance is returned rather
            // than the argument.
            existing.Title = entity.Title;
            existing.Message = entity.Message;
            existing.IsRead = entity.IsRead;
            existing.ReadAt = entity.ReadAt;
            existing.IsActive = entity.IsActive;
            existing.UpdatedAt = DateTime.UtcNow;

            await _context.SaveChangesAsync();
            return existing;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in UpdateAsync for Notification {Id}", entity.Id);
            return null;
        }
    }

    public async Task<bool> DeleteAsync(Guid id)
    {
        try
        {
            // Inactive notifications are found too, so deleting the same id twice still returns
            // true.
            var notification = await _context.Notifications.FindAsync(id);
            if (notification == null)
                return false;

            notification.IsActive = false;
            notification.UpdatedAt = DateTime.UtcNow;

            await _context.SaveChangesAsync();
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in DeleteAsync for Notification {Id}", id);
            return false;
        }
    }

    // Helper method to create and save a notification
    public async Task<Notification?> CreateNotificationAsync(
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
        string priority = "Normal")
    {
        // Setting IsRead false and IsActive true makes the new notification visible to the unread
        // queries. AddAsync replaces these CreatedAt and UpdatedAt values with its own UtcNow and
        // keeps the fresh Id because it is not empty. The method returns null if the save fails.
        var notification = new Notification
        {
            Id = Guid.NewGuid(),
            ClientInformationId = clientInformationId,
            UserId = userId,
            ActorUserId = actorUserId,
            Type = type,
            Title = title,
            Message = message,
            Icon = icon,
            Color = color,
            ActionUrl = actionUrl,
            RelatedEntityType = relatedEntityType,
            RelatedEntityId = relatedEntityId,
            Priority = priority,
            IsRead = false,
            IsActive = true,
            CreatedAt = DateTime.UtcNow,
            UpdatedAt = DateTime.UtcNow
        };

        return await AddAsync(notification);
    }

    // Bulk create notifications
    public async Task<int> CreateBulkNotificationsAsync(IEnumerable<Notification> notifications)
    {
        try
        {
            var now = DateTime.UtcNow;
            // The sequence is materialized once so that the Ids and timestamps set below belong to
            // the same instances passed to AddRange. A lazy sequence could yield new objects on a
            // second enumeration. A null argument throws here and is reported as 0.
            var notificationsList = notifications.ToList();

            foreach (var notification in notificationsList)
            {
                if (notification.Id == Guid.Empty)
                    notification.Id = Guid.NewGuid();

                notification.CreatedAt = now;
                notification.UpdatedAt = now;
            }

            // One SaveChangesAsync covers the whole batch. Unlike CreateNotificationAsync, IsRead
            // and IsActive are left as the caller set them.
            _context.Notifications.AddRange(notificationsList);
            await _context.SaveChangesAsync();
            return notificationsList.Count;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in CreateBulkNotificationsAsync");
            return 0;
        }
    }
}
