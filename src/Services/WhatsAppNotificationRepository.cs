/*
 * Stores WhatsApp notification rows through Entity Framework Core: create, read, update, soft
 * delete through IsActive, a pending-send queue and a duplicate check. Every method catches
 * exceptions, logs them and returns a neutral value (null, false, 0 or an empty sequence), so
 * callers must inspect return values. Display reads are not tracked, while methods that change
 * rows load tracked entities through FindAsync and save. A row leaves the pending set once IsSent
 * is true or Attempts reaches MaxAttempts, and both marking methods increase Attempts.
 */
using DataLayer.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Models;

namespace DataLayer.Services;

public class WhatsAppNotificationRepository : IWhatsAppNotificationRepository
{
    private readonly OnlineEducationContext _context;
    private readonly ILogger<WhatsAppNotificationRepository> _logger;

    public WhatsAppNotificationRepository(OnlineEducationContext context, ILogger<WhatsAppNotificationRepository> logger)
    {
        _context = context;
        _logger = logger;
    }

    public async Task<WhatsAppNotification?> GetByIdAsync(Guid id)
    {
        try
        {
            // Inactive, soft-deleted rows are treated as not found.
            return await _context.WhatsAppNotifications
                .AsNoTrackingWithIdentityResolution()
                .FirstOrDefaultAsync(n => n.Id == id && n.IsActive);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetByIdAsync for WhatsAppNotification {Id}", id);
            return null;
        }
    }

    public async Task<IEnumerable<WhatsAppNotification>> GetAllAsync()
    {
        try
        {
            // The list is ordered newest first and returned untracked, so editing it changes
            // nothing unless it goes back through UpdateAsync.
            return await _context.WhatsAppNotifications
                .Where(n => n.IsActive)
                .OrderByDescending(n => n.CreatedAt)
                .AsNoTrackingWithIdentityResolution()
                .ToListAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetAllAsync for WhatsAppNotifications");
            return Enumerable.Empty<WhatsAppNotification>();
        }
    }

    public async Task<WhatsAppNotification?> AddAsync(WhatsAppNotification entity)
    {
        try
        {
            // A caller-supplied Id is kept; only Guid.Empty gets a new one.
            if (entity.Id == Guid.Empty)
                entity.Id = Guid.NewGuid();

            // Both timestamps are always overwritten with UTC now, even when the caller set them.
            entity.CreatedAt = DateTime.UtcNow;
            entity.UpdatedAt = DateTime.UtcNow;

            _context.WhatsAppNotifications.Add(entity);
            await _context.SaveChangesAsync();
            return entity;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in AddAsync for WhatsAppNotification");
            // Detaching the failed entity keeps the next SaveChangesAsync on this shared context,
            // such as the next AddAsync, from trying to insert it again.
            _context.Entry(entity).State = EntityState.Detached;
            return null;
        }
    }

    public async Task<WhatsAppNotification?> UpdateAsync(WhatsAppNotification entity)
    {
        try
        {
            // Only the sending-state fields and IsActive are copied, while content, UserId, Type
            // and ScheduledAt keep their stored values. FindAsync also returns soft-deleted rows,
            // so IsActive set to true brings a row back.
            var existing = await _context.WhatsAppNotifications.FindAsync(entity.Id);
            if (existing == null)
                return null;

            existing.IsSent = entity.IsSent;
            existing.SentAt = entity.SentAt;
            existing.MessageSid = entity.MessageSid;
            existing.Error = entity.Error;
            existing.Attempts = entity.Attempts;
            existing.IsActive = entity.IsActive;
            existing.UpdatedAt = DateTime.UtcNow;

            await _context.SaveChangesAsync();
            return existing;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in UpdateAsync for WhatsAppNotification {Id}", entity.Id);
            return null;
        }
    }

    public async Task<bool> DeleteAsync(Guid id)
    {
        try
        {
            var entity = await _context.WhatsAppNotifications.FindAsync(id);
            if (entity == null)
                return false;

            // The row is kept but flagged inactive, so the read methods, GetPendingAsync and
            // ExistsAsync skip it; a second call on the same id still returns true.
            entity.IsActive = false;
            entity.UpdatedAt = DateTime.UtcNow;
            await _context.SaveChangesAsync();
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in DeleteAsync for WhatsAppNotification {Id}", id);
            return false;
        }
    }

    public async Task<IEnumerable<WhatsAppNotification>> GetPendingAsync(DateTime asOf, int batchSize = 100)
    {
        try
        {
            // This query is tracked, so later FindAsync calls in the marking methods can return
            // these instances without querying again. With MaxAttempts 3, a row at 2 attempts is
            // still returned; one more failure makes it 3 and excludes it. The query returns at
            // most batchSize rows, oldest first, and ScheduledAt is compared with the caller's
            // asOf.
            return await _context.WhatsAppNotifications
                .Include(n => n.User)
                .Where(n => n.IsActive && !n.IsSent && n.Attempts < n.MaxAttempts &&
                           (n.ScheduledAt == null || n.ScheduledAt <= asOf))
                .OrderBy(n => n.CreatedAt)
                .Take(batchSize)
                .ToListAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetPendingAsync for WhatsAppNotifications");
            return Enumerable.Empty<WhatsAppNotification>();
        }
    }

    public async Task<bool> MarkAsSentAsync(Guid id, string messageSid)
    {
        try
        {
            var entity = await _context.WhatsAppNotifications.FindAsync(id);
            if (entity == null)
                return false;

            entity.IsSent = true;
            entity.SentAt = DateTime.UtcNow;
            entity.MessageSid = messageSid;
            // Attempts also counts the successful send.
            entity.Attempts++;
            entity.UpdatedAt = DateTime.UtcNow;
            await _context.SaveChangesAsync();
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in MarkAsSentAsync for WhatsAppNotification {Id}", id);
            return false;
        }
    }

    public async Task<bool> MarkAsFailedAsync(Guid id, string error)
    {
        try
        {
            var entity = await _context.WhatsAppNotifications.FindAsync(id);
            if (entity == null)
                return false;

            // IsSent stays false, so the row keeps coming back from GetPendingAsync until Attempts
            // reaches MaxAttempts; Error holds only the latest message.
            entity.Attempts++;
            entity.Error = error;
            entity.UpdatedAt = DateTime.UtcNow;
            await _context.SaveChangesAsync();
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in MarkAsFailedAsync for WhatsAppNotification {Id}", id);
            return false;
        }
    }

    /// <summary>
    /// All rows share one timestamp and one SaveChanges. If that fails, nothing is inserted, the
    /// rows are detached from the context and the method returns 0.
    /// </summary>
    public async Task<int> CreateBulkAsync(IEnumerable<WhatsAppNotification> notifications)
    {
        // The list is declared outside the try so the catch can detach the rows; if enumerating
        // the input throws, the list is still empty and nothing is detached.
        var list = new List<WhatsAppNotification>();
        try
        {
            var now = DateTime.UtcNow;
            list = notifications.ToList();

            foreach (var n in list)
            {
                if (n.Id == Guid.Empty)
                    n.Id = Guid.NewGuid();
                n.CreatedAt = now;
                n.UpdatedAt = now;
            }

            _context.WhatsAppNotifications.AddRange(list);
            await _context.SaveChangesAsync();
            return list.Count;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in CreateBulkAsync for WhatsAppNotifications");
            foreach (var n in list)
                _context.Entry(n).State = EntityState.Detached;
            return 0;
        }
    }
    public async Task<bool> ExistsAsync(Guid userId, string type, Guid? relatedEntityId)
    {
        try
        {
            // Only active rows match, and the enqueuer reads false, including the false returned
            // after a logged error, as meaning no notice exists yet.
            return await _context.WhatsAppNotifications
                .AnyAsync(n => n.IsActive && n.UserId == userId && n.Type == type && n.RelatedEntityId == relatedEntityId);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in ExistsAsync for WhatsAppNotification");
            return false;
        }
    }
}
