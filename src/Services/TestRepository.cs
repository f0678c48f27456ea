/*
 * Reads and writes test rows through an Entity Framework Core context, logging each call before
 * and after the query along with the number of rows found. Every method catches any exception,
 * logs it and returns null, an empty sequence or false, so callers see failures only in the logs.
 * Deletion is soft: it clears IsActive rather than removing the row, and only GetAllAsync filters
 * on that flag, so the id and field lookups still return inactive tests. Reads are no-tracking, so
 * returned tests must go back through UpdateAsync for their changes to be saved.
 */
using DataLayer.Interfaces;
using DataLayer;
using DataLayer.Utilities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Models;

namespace DataLayer.Services
{
    public class TestRepository : ITestRepository
    {
        /// <summary>
        /// Shared by all methods; tests saved through UpdateAsync and DeleteAsync, and successful
        /// adds, remain tracked by this context afterwards.
        /// </summary>
        private readonly OnlineEducationContext _context;
        private readonly ILogger<TestRepository> _logger;

        public TestRepository(OnlineEducationContext context, ILogger<TestRepository> logger)
        {
            _context = context;
            _logger = logger;
        }

        public async Task<Test?> GetByIdAsync(Guid id)
        {
            try
            {
                _logger.LogInformation("Retrieving test by ID: {TestId}", id);
                
                // No IsActive filter, so a soft-deleted test is returned here and logged as
                // retrieved.
                var entity = await _context.Tests
                    .Where(t => t.Id == id)
                    .AsNoTrackingWithIdentityResolution()
                    .FirstOrDefaultAsync();
                
                if (entity != null)
                {
                    LoggingHelper.LogInformationWithObject(_logger, "Test retrieved successfully", "Test", entity);
                }
                else
                {
                    // A missing id is logged as a warning and yields null, the same value that is
                    // returned when the query throws.
                    _logger.LogWarning("Test not found with ID: {TestId}", id);
                }
                
                return entity;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByIdAsync for TestId: {TestId}", id);
                return null;
            }
        }

        public async Task<IEnumerable<Test>> GetAllAsync()
        {
            try
            {
                _logger.LogInformation("Retrieving all tests");
                
                // The only query in this class that excludes soft-deleted tests.
                var entities = await _context.Tests
                    .Where(x => x.IsActive)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
                
                // Count() on the materialised list reads its Count property rather than querying
                // the database again.
                _logger.LogInformation("Retrieved {Count} tests", entities.Count());
                
                return entities;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetAllAsync");
                return Enumerable.Empty<Test>();
            }
        }

        public async Task<Test?> AddAsync(Test entity)
        {
            try
            {
                LoggingHelper.LogInformationWithObject(_logger, "Adding new test", "Test", entity);
                
                // Add marks the new test, and any related objects reachable from it that are not
                // yet tracked, to be inserted on the next save.
                _context.Tests.Add(entity);
                await _context.SaveChangesAsync();
                
                // Logged after the save, so this line appears only once the insert has succeeded.
                _logger.LogInformation("Test added successfully with ID: {TestId}, Title: {Title}", entity.Id, entity.Title);
                
                return entity;
            }
            catch (Exception ex)
            {
                // The entity is logged with the error and detached, so a later SaveChangesAsync on
                // the same context does not try to save it again.
                LoggingHelper.LogErrorWithObject(_logger, ex, "Error in AddAsync", "Test", entity);
                _context.Entry(entity).State = EntityState.Detached;
                return null;
            }
        }

        public async Task<Test?> UpdateAsync(Test entity)
        {
            try
            {
                LoggingHelper.LogInformationWithObject(_logger, "Updating test", "Test", entity);
                
                // Update marks the test modified, so every mapped column is written from this
                // instance; stale values on a detached copy overwrite newer ones in the row.
                _context.Tests.Update(entity);
                await _context.SaveChangesAsync();
                
                _logger.LogInformation("Test updated successfully with ID: {TestId}, Title: {Title}", entity.Id, entity.Title);
                
                return entity;
            }
            catch (Exception ex)
            {
                LoggingHelper.LogErrorWithObject(_logger, ex, "Error in UpdateAsync", "Test", entity);
                return null;
            }
        }

        public async Task<bool> DeleteAsync(Guid id)
        {
            try
            {
                _logger.LogInformation("Attempting to soft delete test with ID: {TestId}", id);
                
                // Queried with tracking so the changes below are picked up on save; a test that is
                // already inactive is still found and updated again, and the method returns true.
                var entity = await _context.Tests
                    .Where(t => t.Id == id)
                    .FirstOrDefaultAsync();
                
                if (entity == null)
                {
                    _logger.LogWarning("Cannot delete - Test not found with ID: {TestId}", id);
                    return false;
                }
                
                LoggingHelper.LogInformationWithObject(_logger, "Soft deleting test (setting IsActive = false)", "Test", entity);
                
                // Only the flag and the UTC timestamp change; the row and its related data remain
                // in the database.
                entity.IsActive = false;
                entity.UpdatedAt = DateTime.UtcNow;
                
                // The entity is already tracked, so Update here only forces all its properties to
                // be marked modified before saving.
                _context.Tests.Update(entity);
                await _context.SaveChangesAsync();
                
                _logger.LogInformation("Test soft deleted successfully with ID: {TestId}", id);
                
                return true;
            }
            catch (Exception ex)
            {
                // A missing test and a failed save both return false, so callers can tell them
                // apart only from the log level.
                _logger.LogError(ex, "Error in DeleteAsync for TestId: {TestId}", id);
                return false;
            }
        }

        public async Task<IEnumerable<Test>> GetByModuleIdAsync(Guid moduleId)
        {
            try
            {
                _logger.LogInformation("Retrieving tests by module ID: {ModuleId}", moduleId);
                
                // No IsActive filter, so soft-deleted tests in the module are included.
                var entities = await _context.Tests
                    .Where(t => t.ModuleId == moduleId)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
                
                _logger.LogInformation("Found {Count} tests for module ID: {ModuleId}", entities.Count(), moduleId);
                
                return entities;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByModuleIdAsync for ModuleId: {ModuleId}", moduleId);
                return Enumerable.Empty<Test>();
            }
        }

        public async Task<IEnumerable<Test>> GetByTitleAsync(string title)
        {
            try
            {
                _logger.LogInformation("Retrieving tests by title: {Title}", title);
                
                // Exact match on the whole title; whether case matters is decided by the database
                // column's collation, not by this code.
                var entities = await _context.Tests
                    .Where(t => t.Title == title)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
                
                _logger.LogInformation("Found {Count} tests with title: {Title}", entities.Count(), title);
                
                return entities;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByTitleAsync for title: {Title}", title);
                return Enumerable.Empty<Test>();
            }
        }

        public async Task<IEnumerable<Test>> GetByDescriptionAsync(string description)
        {
            try
            {
                // The description text is not written to the log, only the number of matches.
                _logger.LogInformation("Retrieving tests by description");
                
                // Exact equality on the full text, so a description that differs by one character
                // is not matched.
                var entities = await _context.Tests
                    .Where(t => t.Description == description)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
                
                _logger.LogInformation("Found {Count} tests with matching description", entities.Count());
                
                return entities;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByDescriptionAsync");
                return Enumerable.Empty<Test>();
            }
        }

        public async Task<IEnumerable<Test>> GetByTotalMarksAsync(int totalMarks)
        {
            try
            {
                _logger.LogInformation("Retrieving tests by total marks: {TotalMarks}", totalMarks);
                
                // Exact match, so a value of 100 returns only tests whose TotalMarks is exactly
                // 100.
                var entities = await _context.Tests
                    .Where(t => t.TotalMarks == totalMarks)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
                
                _logger.LogInformation("Found {Count} tests with total marks: {TotalMarks}", entities.Count(), totalMarks);
                
                return entities;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByTotalMarksAsync for totalMarks: {TotalMarks}", totalMarks);
                return Enumerable.Empty<Test>();
            }
        }

        public async Task<IEnumerable<Test>> GetByDurationMinutesAsync(int? durationMinutes)
        {
            try
            {
                _logger.LogInformation("Retrieving tests by duration: {DurationMinutes}", durationMinutes);
                
                // With EF Core's default null semantics, passing null matches tests that have no
                // duration set, while 60 matches only those lasting exactly 60 minutes.
                var entities = await _context.Tests
                    .Where(t => t.DurationMinutes == durationMinutes)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
                
                _logger.LogInformation("Found {Count} tests with duration: {DurationMinutes}", entities.Count(), durationMinutes);
                
                return entities;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByDurationMinutesAsync for duration: {DurationMinutes}", durationMinutes);
                return Enumerable.Empty<Test>();
            }
        }

        public async Task<IEnumerable<Test>> GetByCreatedAtAsync(DateTime createdAt)
        {
            try
            {
                _logger.LogInformation("Retrieving tests by creation date: {CreatedAt}", createdAt);
                
                // Equality on the full timestamp, so the argument must carry the same time of day,
                // down to the stored precision, to match anything.
                var entities = await _context.Tests
                    .Where(t => t.CreatedAt == createdAt)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
                
                _logger.LogInformation("Found {Count} tests created at: {CreatedAt}", entities.Count(), createdAt);
                
                return entities;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByCreatedAtAsync for date: {CreatedAt}", createdAt);
                return Enumerable.Empty<Test>();
            }
        }
    }
}
