/*
 * Reads and writes test attempt rows through an Entity Framework Core context, with one method per
 * lookup field plus add, update, soft delete and an in-progress check. Every method wraps its work
 * in try/catch, logs any exception and returns null, an empty sequence or false instead of
 * throwing, so a caller cannot tell a failed query from one that found nothing. Reads use
 * no-tracking queries, so returned objects are detached, and changes made to them are saved only
 * if they are passed back through UpdateAsync.
 */
using DataLayer.Interfaces;
using DataLayer;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Models;

namespace DataLayer.Services
{
    public class TestAttemptRepository : ITestAttemptRepository
    {
        /// <summary>
        /// Shared by every method; the entities that AddAsync, UpdateAsync and DeleteAsync save
        /// stay tracked by this context after the call returns.
        /// </summary>
        private readonly OnlineEducationContext _context;
        private readonly ILogger<TestAttemptRepository> _logger;

        public TestAttemptRepository(OnlineEducationContext context, ILogger<TestAttemptRepository> logger)
        {
            _context = context;
            _logger = logger;
        }

        public async Task<TestAttempt?> GetByIdAsync(Guid id)
        {
            try
            {
                // Soft-deleted attempts are not filtered out here, so an attempt that DeleteAsync
                // marked inactive is still returned by its id.
                return await _context.TestAttempts
                    .Where(ta => ta.Id == id)
                    .AsNoTrackingWithIdentityResolution()
                    .FirstOrDefaultAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByIdAsync");
                return null;
            }
        }

        public async Task<IEnumerable<TestAttempt>> GetAllAsync()
        {
            try
            {
                return await _context.TestAttempts
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetAllAsync");
                return Enumerable.Empty<TestAttempt>();
            }
        }

        public async Task<TestAttempt?> AddAsync(TestAttempt entity)
        {
            try
            {
                // Add marks the entity as new, and the same instance is returned after saving, so
                // any values the save sets on it are visible to the caller.
                _context.TestAttempts.Add(entity);
                await _context.SaveChangesAsync();
                return entity;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in AddAsync");
                return null;
            }
        }

        public async Task<TestAttempt?> UpdateAsync(TestAttempt entity)
        {
            try
            {
                // Update marks the entity modified, so every mapped column is written from this
                // instance; a detached copy from the read methods must carry all current values,
                // or stale ones overwrite the row.
                _context.TestAttempts.Update(entity);
                await _context.SaveChangesAsync();
                return entity;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in UpdateAsync");
                return null;
            }
        }

        public async Task<bool> DeleteAsync(Guid id)
        {
            try
            {
                _logger.LogInformation("Attempting to soft delete test attempt with ID: {TestAttemptId}", id);
                
                // Queried with tracking, unlike the read methods, so the flag changes below are
                // detected on save.
                var entity = await _context.TestAttempts
                    .Where(ta => ta.Id == id)
                    .FirstOrDefaultAsync();
                
                if (entity == null)
                {
                    _logger.LogWarning("Cannot delete - Test attempt not found with ID: {TestAttemptId}", id);
                    return false;
                }
                
                _logger.LogInformation("Soft deleting test attempt (setting IsActive = false) with ID: {TestAttemptId}", id);
                // Soft delete: the row stays in the table and only IsActive and UpdatedAt change,
                // so lookups that do not check IsActive still return it.
                entity.IsActive = false;
                entity.UpdatedAt = DateTime.UtcNow;
                
                // The entity is already tracked from the query, so this call only marks all its
                // properties modified before the save.
                _context.TestAttempts.Update(entity);
                await _context.SaveChangesAsync();
                
                _logger.LogInformation("Test attempt soft deleted successfully with ID: {TestAttemptId}", id);
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in DeleteAsync for TestAttemptId: {TestAttemptId}", id);
                return false;
            }
        }

        public async Task<IEnumerable<TestAttempt>> GetByTestIdAsync(Guid testId)
        {
            try
            {
                return await _context.TestAttempts
                    .Where(t => t.TestId == testId)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByTestIdAsync");
                return Enumerable.Empty<TestAttempt>();
            }
        }

        public async Task<IEnumerable<TestAttempt>> GetByStudentIdAsync(Guid studentId)
        {
            try
            {
                // Only this lookup loads the related Test; with identity resolution, three
                // attempts of one test share a single Test instance rather than three copies.
                return await _context.TestAttempts
                    .Where(t => t.StudentId == studentId)
                    .Include(x => x.Test)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByStudentIdAsync");
                return Enumerable.Empty<TestAttempt>();
            }
        }

        public async Task<IEnumerable<TestAttempt>> GetByAttemptDateAsync(DateTime attemptDate)
        {
            try
            {
                // Equality on the full DateTime, so a value at midnight matches only attempts
                // stored at exactly midnight, not every attempt on that day.
                return await _context.TestAttempts
                    .Where(t => t.AttemptDate == attemptDate)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByAttemptDateAsync");
                return Enumerable.Empty<TestAttempt>();
            }
        }

        public async Task<IEnumerable<TestAttempt>> GetByScoreAsync(int? score)
        {
            try
            {
                // With EF Core's default null semantics, passing null returns the attempts that
                // have no score, while 80 returns only those scoring exactly 80.
                return await _context.TestAttempts
                    .Where(t => t.Score == score)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByScoreAsync");
                return Enumerable.Empty<TestAttempt>();
            }
        }

        public async Task<IEnumerable<TestAttempt>> GetByIsCompletedAsync(bool isCompleted)
        {
            try
            {
                return await _context.TestAttempts
                    .Where(t => t.IsCompleted == isCompleted)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByIsCompletedAsync");
                return Enumerable.Empty<TestAttempt>();
            }
        }

        public async Task<TestAttempt?> GetInProgressAttemptAsync(Guid studentId, Guid testId)
        {
            try
            {
                // All four conditions must hold, so an inactive attempt or one with any other
                // status text is ignored; there is no ordering, so if several rows match, which
                // one comes back is not fixed by this query.
                return await _context.TestAttempts
                    .Where(ta => ta.StudentId == studentId 
                        && ta.TestId == testId 
                        && ta.Status == "InProgress"
                        && ta.IsActive)
                    .AsNoTrackingWithIdentityResolution()
                    .FirstOrDefaultAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, 
                    "Error in GetInProgressAttemptAsync for StudentId: {StudentId}, TestId: {TestId}", 
                    studentId, 
                    testId);
                return null;
            }
        }
    }
}
