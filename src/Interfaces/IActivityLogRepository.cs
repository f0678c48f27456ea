/*
 * Declares add and read operations for activity log entries, with no update or delete: fetch by
 * id, list all, or filter by user, entity, event type, date range or recency.
 */
using Models;

namespace DataLayer.Interfaces;

public interface IActivityLogRepository
{
    Task<ActivityLog> AddAsync(ActivityLog log);

    Task<ActivityLog?> GetByIdAsync(Guid id);

    Task<IEnumerable<ActivityLog>> GetAllAsync();

    Task<IEnumerable<ActivityLog>> GetByUserIdAsync(Guid userId);

    Task<IEnumerable<ActivityLog>> GetByEntityAsync(string entityType, Guid entityId);

    Task<IEnumerable<ActivityLog>> GetByEventTypeAsync(string eventType);

    Task<IEnumerable<ActivityLog>> GetByDateRangeAsync(DateTime from, DateTime to);

    /// <summary>
    /// Callers that omit count get a limit of 100.
    /// </summary>
    Task<IEnumerable<ActivityLog>> GetRecentAsync(int count = 100);
}
