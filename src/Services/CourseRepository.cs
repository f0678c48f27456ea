/*
 * Reads and writes Course rows through an Entity Framework Core context and logs each call before
 * and after it runs. Each method wraps its query or save in a try/catch that logs the exception
 * and returns null, false or an empty sequence instead of throwing, so such a result can mean
 * either no match or a logged failure. Reads use AsNoTrackingWithIdentityResolution, so returned
 * courses are detached from the context, while writes go through the shared context and
 * SaveChangesAsync. Deletion is soft: it sets IsActive to false, and only GetAllAsync filters on
 * IsActive, so every other lookup still returns deactivated courses.
 */
using DataLayer.Interfaces;
using DataLayer.Utilities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Models;

namespace DataLayer.Services
{
    public class CourseRepository : ICourseRepository
    {
        /// <summary>
        /// One context instance serves every method, so tracked entities and pending changes from
        /// one call stay visible to later calls on the same repository.
        /// </summary>
        private readonly OnlineEducationContext _context;
        private readonly ILogger<CourseRepository> _logger;

        public CourseRepository(OnlineEducationContext context, ILogger<CourseRepository> logger)
        {
            _context = context;
            _logger = logger;
        }

        /// <summary>
        /// Matches on Id alone without checking IsActive, so a soft-deleted course is still
        /// returned here.
        /// </summary>
        public async Task<Course?> GetByIdAsync(Guid id)
        {
            try
            {
                _logger.LogInformation("Retrieving course by ID: {CourseId}", id);
                // Results are not tracked, so editing the returned course and saving the context
                // persists nothing; it must go back through UpdateAsync.
                var result = await _context.Courses
                    .Where(c => c.Id == id)
                    .AsNoTrackingWithIdentityResolution()
                    .FirstOrDefaultAsync();
                
                if (result != null)
                {
                    Utilities.LoggingHelper.LogInformationWithObject(_logger, "Course retrieved successfully", "Course", result);
                }
                else
                {
                    _logger.LogWarning("Course not found with ID: {CourseId}", id);
                }
                
                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByIdAsync for CourseId: {CourseId}", id);
                // Returning null here makes a database error look the same to callers as a missing
                // course; only the log tells them apart.
                return null;
            }
        }

        /// <summary>
        /// Only courses with IsActive set are returned, which is what hides soft-deleted rows from
        /// the full listing.
        /// </summary>
        public async Task<IEnumerable<Course>?> GetAllAsync()
        {
            try
            {
                _logger.LogInformation("Retrieving all courses");
                var result = await _context.Courses
                    .Where(x => x.IsActive)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
                
                _logger.LogInformation("Retrieved {Count} courses", result.Count());
                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetAllAsync");
                // Despite the nullable return type, failures yield an empty sequence rather than
                // null, and the other list lookups do the same.
                return Enumerable.Empty<Course>();
            }
        }

        /// <summary>
        /// Add stages the insert and SaveChangesAsync commits it; the same instance is returned, so
        /// any key or column values EF filled in during add or save are visible to the caller.
        /// </summary>
        public async Task<Course?> AddAsync(Course entity)
        {
            try
            {
                // Logged before the save, so the Id in this entry may not yet hold its final
                // value.
                Utilities.LoggingHelper.LogInformationWithObject(_logger, "Adding new course", "Course", entity);
                
                _context.Courses.Add(entity);
                await _context.SaveChangesAsync();
                
                _logger.LogInformation("Course added successfully with ID: {CourseId}, Title: {Title}", 
                    entity.Id, entity.Title);
                
                return entity;
            }
            catch (Exception ex)
            {
                Utilities.LoggingHelper.LogErrorWithObject(_logger, ex, "Error in AddAsync", "Course", entity);
                return null;
            }
        }

        /// <summary>
        /// Update attaches the whole object graph and marks the course Modified, so every column is
        /// written; properties left at their defaults on a detached instance overwrite the stored
        /// values.
        /// </summary>
        public async Task<Course?> UpdateAsync(Course entity)
        {
            try
            {
                Utilities.LoggingHelper.LogInformationWithObject(_logger, "Updating course", "Course", entity);
                
                _context.Courses.Update(entity);
                await _context.SaveChangesAsync();
                
                _logger.LogInformation("Course updated successfully with ID: {CourseId}, Title: {Title}", 
                    entity.Id, entity.Title);
                
                return entity;
            }
            catch (Exception ex)
            {
                Utilities.LoggingHelper.LogErrorWithObject(_logger, ex, "Error in UpdateAsync", "Course", entity);
                return null;
            }
        }

        /// <summary>
        /// Loaded with tracking, unlike the reads, because the entity is changed and saved below.
        /// </summary>
        public async Task<bool> DeleteAsync(Guid id)
        {
            try
            {
                _logger.LogInformation("Attempting to soft delete course with ID: {CourseId}", id);
                
                var entity = await _context.Courses
                    .Where(c => c.Id == id)
                    .FirstOrDefaultAsync();
                
                // A missing Id returns false without saving; an already inactive course is not
                // rejected and is deactivated again with a fresh UpdatedAt.
                if (entity == null)
                {
                    _logger.LogWarning("Cannot delete - Course not found with ID: {CourseId}", id);
                    return false;
                }
                
                Utilities.LoggingHelper.LogInformationWithObject(_logger, "Soft deleting course (setting IsActive = false)", "Course", entity);

                entity.IsActive = false;
                // The timestamp is set in UTC, so GetByUpdatedAtAsync must be given a UTC value to
                // match it.
                entity.UpdatedAt = DateTime.UtcNow;
                // The entity is already tracked from the query above, so this call only marks all
                // of its properties modified rather than just the two that changed.
                _context.Courses.Update(entity);

                await _context.SaveChangesAsync();
                
                _logger.LogInformation("Course soft deleted successfully with ID: {CourseId}", id);
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in DeleteAsync for CourseId: {CourseId}", id);
                return false;
            }
        }

        /// <summary>
        /// Exact equality, not a substring match; whether letter case matters depends on the
        /// database column collation.
        /// </summary>
        public async Task<IEnumerable<Course>?> GetByTitleAsync(string title)
        {
            try
            {
                _logger.LogInformation("Retrieving courses by title: {Title}", title);
                var result = await _context.Courses
                    .Where(c => c.Title == title)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
                
                _logger.LogInformation("Found {Count} courses with title: {Title}", result.Count(), title);
                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByTitleAsync for title: {Title}", title);
                return Enumerable.Empty<Course>();
            }
        }

        public async Task<IEnumerable<Course>?> GetByDescriptionAsync(string description)
        {
            try
            {
                // The description value itself is left out of the log, unlike the other lookups,
                // which log their argument.
                _logger.LogInformation("Retrieving courses by description");
                var result = await _context.Courses
                    .Where(c => c.Description == description)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
                
                _logger.LogInformation("Found {Count} courses with matching description", result.Count());
                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByDescriptionAsync");
                return Enumerable.Empty<Course>();
            }
        }

        public async Task<IEnumerable<Course>?> GetByInstructorIdAsync(Guid instructorId)
        {
            try
            {
                _logger.LogInformation("Retrieving courses by instructor ID: {InstructorId}", instructorId);
                var result = await _context.Courses
                    .Where(c => c.InstructorId == instructorId)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
                
                _logger.LogInformation("Found {Count} courses for instructor ID: {InstructorId}", result.Count(), instructorId);
                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByInstructorIdAsync for InstructorId: {InstructorId}", instructorId);
                return Enumerable.Empty<Course>();
            }
        }

        /// <summary>
        /// Under EF Core's default null semantics, passing null matches courses with no program
        /// designer instead of matching nothing.
        /// </summary>
        public async Task<IEnumerable<Course>?> GetByProgramDesignerIdAsync(Guid? programDesignerId)
        {
            try
            {
                _logger.LogInformation("Retrieving courses by program designer ID: {ProgramDesignerId}", programDesignerId);
                var result = await _context.Courses
                    .Where(c => c.ProgramDesignerId == programDesignerId)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
                
                _logger.LogInformation("Found {Count} courses for program designer ID: {ProgramDesignerId}", result.Count(), programDesignerId);
                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByProgramDesignerIdAsync for ProgramDesignerId: {ProgramDesignerId}", programDesignerId);
                return Enumerable.Empty<Course>();
            }
        }

        /// <summary>
        /// Equality includes the time of day down to the stored precision, so a date-only value
        /// with time 00:00 finds only rows created exactly at midnight.
        /// </summary>
        public async Task<IEnumerable<Course>?> GetByCreatedAtAsync(DateTime createdAt)
        {
            try
            {
                _logger.LogInformation("Retrieving courses by creation date: {CreatedAt}", createdAt);
                var result = await _context.Courses
                    .Where(c => c.CreatedAt == createdAt)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
                
                _logger.LogInformation("Found {Count} courses created at: {CreatedAt}", result.Count(), createdAt);
                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByCreatedAtAsync for date: {CreatedAt}", createdAt);
                return Enumerable.Empty<Course>();
            }
        }

        /// <summary>
        /// A null argument matches courses whose UpdatedAt was never set; any non-null value needs
        /// the exact stored timestamp.
        /// </summary>
        public async Task<IEnumerable<Course>?> GetByUpdatedAtAsync(DateTime? updatedAt)
        {
            try
            {
                _logger.LogInformation("Retrieving courses by update date: {UpdatedAt}", updatedAt);
                var result = await _context.Courses
                    .Where(c => c.UpdatedAt == updatedAt)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
                
                _logger.LogInformation("Found {Count} courses updated at: {UpdatedAt}", result.Count(), updatedAt);
                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByUpdatedAtAsync for date: {UpdatedAt}", updatedAt);
                return Enumerable.Empty<Course>();
            }
        }
    }
}
