using System.Data;
using DataLayer.Interfaces;
using Microsoft.Extensions.Logging;
using Microsoft.EntityFrameworkCore;
using Models;


namespace DataLayer.Services;

/// <summary>
/// Repository implementation for ActivityLog entity.
/// Handles fire-and-forget logging of system events.
/// </summary>
public class ActivityLogRepository : IActivityLogRepository
{
    /// <summary>
    /// The log itself goes to the database, while failures go to the injected logger, so a database
    /// outage does not recurse back into this repository.
    /// </summary>
    private readonly OnlineEducationContext _context;
    private readonly ILogger<ActivityLogRepository> _logger;

    public ActivityLogRepository(
        OnlineEducationContext context,
        ILogger<ActivityLogRepository> logger)
    {
        _context = context;
        _logger = logger;
    }

    /// <summary>
    /// Adds a new activity log entry to the database.
    /// Returns the created entity or null if failure occured
    /// </summary>
    public async Task<ActivityLog?> AddAsync(ActivityLog log)
    {
        try
        {
            _context.ActivityLogs.Add(log);
            await _context.SaveChangesAsync();

            return log;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex,
                "Error saving activity log event {EventType}",
                log.EventType);
            // Detached, so a later SaveChangesAsync on the same context does not try it again.
            _context.Entry(log).State = EntityState.Detached;
            // Failures are swallowed and reported as null, so callers must null-check and cannot
            // tell a failure from success by exception.
            return null;
        }
    }

    /// <summary>
    /// Gets a specific activity log entry by its ID.
    /// Returns a single ActivityLog instance or null the specific entity was not found/failure occured
    /// </summary>
    public async Task<ActivityLog?> GetByIdAsync(Guid id)
    {
        try
        {
            // This query does not filter on an active flag, unlike the answer repositories; all
            // rows are visible here.
            return await _context.ActivityLogs
                .AsNoTracking()
                .FirstOrDefaultAsync(a => a.Id == id);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex,
                "Error retrieving activity log by ID: {Id}", id);
            // Null means either "not found" or "query failed"; only the error log tells the two
            // apart.
            return null;
        }
    }

    /// <summary>
    /// Returns list of ActivityLog instances or empty list on failure
    /// </summary>
    public async Task<IEnumerable<ActivityLog>> GetAllAsync()
    {
        try
        {
            // Loads every row with no limit, newest first; GetRecentAsync is the bounded version.
            return await _context.ActivityLogs
                .AsNoTracking()
                .OrderByDescending(a => a.CreatedAt)
                .ToListAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error retrieving all activity logs");
            // An empty result can mean no rows or a failed query.
            return Enumerable.Empty<ActivityLog>();
        }
    }


    /// <summary>
    /// Gets all activity logs for a specific User.
    /// Returns list of ActivityLog instances or empty list on failure
    /// </summary>
    public async Task<IEnumerable<ActivityLog>> GetByUserIdAsync(Guid userId)
    {
        try
        {
            return await _context.ActivityLogs
                .AsNoTracking()
                .Where(a => a.UserId == userId)
                .OrderByDescending(a => a.CreatedAt)
                .ToListAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex,
                "Error retrieving activity logs for user {UserId}", userId);
            return Enumerable.Empty<ActivityLog>();
        }
    }

    /// <summary>
    /// Gets all activity logs for a specific entity (e.g., all logs for Test {TestId}).
    /// Returns list of ActivityLog instances or empty list on failure
    /// </summary>
    public async Task<IEnumerable<ActivityLog>> GetByEntityAsync(string entityType, Guid entityId)
    {
        try
        {
            // The match on EntityType is exact string equality, so type names must be written the
            // same way as when the log was stored.
            return await _context.ActivityLogs
                .AsNoTracking()
                .Where(a => a.EntityType == entityType && a.EntityId == entityId)
                .OrderByDescending(a => a.CreatedAt)
                .ToListAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex,
                "Error retrieving activity logs for {EntityType} {EntityId}",
                entityType, entityId);
            return Enumerable.Empty<ActivityLog>();
        }
    }

    /// <summary>
    /// Gets all activity logs where the specified event type was logged
    /// Returns list of ActivityLog instances or empty list on failure
    /// </summary>
    public async Task<IEnumerable<ActivityLog>> GetByEventTypeAsync(string eventType)
    {
        try
        {
            return await _context.ActivityLogs
                .AsNoTracking()
                .Where(a => a.EventType == eventType)
                .OrderByDescending(a => a.CreatedAt)
                .ToListAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex,
                "Error retrieving activity logs for event type {EventType}",
                eventType);
            return Enumerable.Empty<ActivityLog>();
        }
    }

    /// <summary>
    /// Retrieves activity logs within a specific date range
    /// Returns list of ActivityLog instances or empty list on failure
    /// </summary>
    public async Task<IEnumerable<ActivityLog>> GetByDateRangeAsync(
        DateTime from,
        DateTime to)
    {
        try
        {
            // Both bounds are inclusive and compared as stored; a range from 2 to 1 simply returns
            // nothing.
            return await _context.ActivityLogs
                .AsNoTracking()
                .Where(a => a.CreatedAt >= from && a.CreatedAt <= to)
                .OrderByDescending(a => a.CreatedAt)
                .ToListAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex,
                "Error retrieving activity logs for date range {From} to {To}",
                from, to);
            return Enumerable.Empty<ActivityLog>();
        }
    }

    /// <summary>
    /// Gets the most recent N activity log entries
    /// Returns list of ActivityLog instances or empty list on failure
    /// </summary>
    public async Task<IEnumerable<ActivityLog>> GetRecentAsync(int count = 100)
    {
        try
        {
            return await _context.ActivityLogs
                .AsNoTracking()
                .OrderByDescending(a => a.CreatedAt)
                .Take(count)
                .ToListAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error retrieving recent activity logs");
            return Enumerable.Empty<ActivityLog>();
        }
    }
}
