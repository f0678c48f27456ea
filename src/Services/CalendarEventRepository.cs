/*
 * Reads and writes calendar events through the Entity Framework context and treats IsActive as a
 * soft-delete flag: every read returns only active rows, and DeleteAsync just clears the flag.
 * Reads use no-tracking queries ordered by StartDate. UpdateAsync and DeleteAsync load tracked
 * entities with FindAsync, change them and save. Every method catches all exceptions, logs them
 * and returns null, an empty sequence or false, so a caller cannot tell a failure from a missing
 * row or an empty result.
 */
using DataLayer.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Models;
using System.Linq.Expressions;

namespace DataLayer.Services
{
    public class CalendarEventRepository : ICalendarEventRepository
    {
        private readonly OnlineEducationContext _context;
        private readonly ILogger<CalendarEventRepository> _logger;

        public CalendarEventRepository(OnlineEducationContext context, ILogger<CalendarEventRepository> logger)
        {
            _context = context;
            _logger = logger;
        }

        public async Task<CalendarEventItem?> GetByIdAsync(Guid id)
        {
            try
            {
                // An inactive event yields null just like an unknown id. The result is not
                // tracked, so edits to it are saved only by passing it to UpdateAsync.
                return await _context.CalendarEventItems
                    .AsNoTrackingWithIdentityResolution()
                    .FirstOrDefaultAsync(e => e.Id == id && e.IsActive);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByIdAsync for CalendarEventItem {Id}", id);
                return null;
            }
        }

        public async Task<IEnumerable<CalendarEventItem>> GetAllAsync()
        {
            try
            {
                return await _context.CalendarEventItems
                    .AsNoTrackingWithIdentityResolution()
                    .Where(e => e.IsActive)
                    .OrderBy(e => e.StartDate)
                    .ToListAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetAllAsync for CalendarEventItems");
                return Enumerable.Empty<CalendarEventItem>();
            }
        }

        public async Task<IEnumerable<CalendarEventItem>> GetByUserIdAsync(Guid userId)
        {
            try
            {
                // An event matches if the user created it or is its target, whatever
                // StudentGroupId it carries.
                return await _context.CalendarEventItems
                    .AsNoTrackingWithIdentityResolution()
                    .Where(e => e.IsActive && (e.CreatedByUserId == userId || e.TargetUserId == userId))
                    .OrderBy(e => e.StartDate)
                    .ToListAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByUserIdAsync for user {UserId}", userId);
                return Enumerable.Empty<CalendarEventItem>();
            }
        }

        public async Task<IEnumerable<CalendarEventItem>> GetByGroupIdAsync(Guid groupId)
        {
            try
            {
                // Matches only events assigned to this group; events with a null StudentGroupId
                // never match.
                return await _context.CalendarEventItems
                    .AsNoTrackingWithIdentityResolution()
                    .Where(e => e.IsActive && e.StudentGroupId == groupId)
                    .OrderBy(e => e.StartDate)
                    .ToListAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByGroupIdAsync for group {GroupId}", groupId);
                return Enumerable.Empty<CalendarEventItem>();
            }
        }

        public async Task<IEnumerable<CalendarEventItem>> GetEventsForStudentAsync(Guid userId, IEnumerable<Guid> groupIds)
        {
            try
            {
                // Copies the ids once so the sequence is enumerated a single time before it goes
                // into Contains. An empty list makes the group clause match nothing.
                var gids = groupIds.ToList();
                // An event is kept for one of three reasons: the user created it with neither
                // group nor target, it belongs to one of the user's groups, or it targets the
                // user. Example: for user U in group G1, an event U created with no group is kept,
                // and a G1 event created by someone else is kept. An event U created for group G2
                // is dropped unless its TargetUserId is U.
                return await _context.CalendarEventItems
                    .AsNoTrackingWithIdentityResolution()
                    .Where(e => e.IsActive &&
                                ((e.CreatedByUserId == userId && e.StudentGroupId == null && e.TargetUserId == null)
                                || (e.StudentGroupId != null && gids.Contains(e.StudentGroupId.Value))
                                || e.TargetUserId == userId))
                    .OrderBy(e => e.StartDate)
                    .ToListAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetEventsForStudentAsync for user {UserId}", userId);
                return Enumerable.Empty<CalendarEventItem>();
            }
        }

        public async Task<IEnumerable<CalendarEventItem>> GetEventsCreatedByUserAsync(Guid userId)
        {
            try
            {
                // Unlike the student query, this also returns events the user created for groups
                // or for other users.
                return await _context.CalendarEventItems
                    .AsNoTrackingWithIdentityResolution()
                    .Where(e => e.IsActive && e.CreatedByUserId == userId)
                    .OrderBy(e => e.StartDate)
                    .ToListAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetEventsCreatedByUserAsync for user {UserId}", userId);
                return Enumerable.Empty<CalendarEventItem>();
            }
        }

        public async Task<CalendarEventItem?> AddAsync(CalendarEventItem entity)
        {
            try
            {
                // Overwrites any Id, timestamps or IsActive the caller set, so every new event
                // starts active with fresh UTC times.
                entity.Id = Guid.NewGuid();
                entity.CreatedAt = DateTime.UtcNow;
                entity.UpdatedAt = DateTime.UtcNow;
                entity.IsActive = true;

                _context.CalendarEventItems.Add(entity);
                await _context.SaveChangesAsync();
                return entity;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in AddAsync for CalendarEventItem");
                return null;
            }
        }

        public async Task<CalendarEventItem?> UpdateAsync(CalendarEventItem entity)
        {
            try
            {
                // FindAsync returns an instance the context already tracks, or else queries by
                // key. It ignores IsActive, so a soft-deleted event can still be updated.
                var existing = await _context.CalendarEventItems.FindAsync(entity.Id);
                if (existing == null)
                    return null;

                // Only these fields are copied. Id, CreatedAt, CreatedByUserId and IsActive keep
                // their stored values, so this method cannot reactivate an event or change its
                // creator.
                existing.Title = entity.Title;
                existing.Description = entity.Description;
                existing.EventType = entity.EventType;
                existing.Color = entity.Color;
                existing.StartDate = entity.StartDate;
                existing.EndDate = entity.EndDate;
                existing.AllDay = entity.AllDay;
                existing.StudentGroupId = entity.StudentGroupId;
                existing.TargetUserId = entity.TargetUserId;
                existing.UpdatedAt = DateTime.UtcNow;

                // The entity is tracked, so the change tracker picks up the assignments without an
                // explicit Update call.
                await _context.SaveChangesAsync();
                return existing;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in UpdateAsync for CalendarEventItem {Id}", entity.Id);
                return null;
            }
        }

        public async Task<bool> DeleteAsync(Guid id)
        {
            try
            {
                // This ignores IsActive, so deleting an already inactive event still returns true
                // and refreshes UpdatedAt.
                var entity = await _context.CalendarEventItems.FindAsync(id);
                if (entity == null)
                    return false;

                // The row stays in the database, and the read methods here hide it from then on
                // through their IsActive filters.
                entity.IsActive = false;
                entity.UpdatedAt = DateTime.UtcNow;
                await _context.SaveChangesAsync();
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in DeleteAsync for CalendarEventItem {Id}", id);
                return false;
            }
        }
    }
}
