/*
 * Reads and writes Enrollment rows through an EF Core context, logging each call and turning every
 * exception into a logged error plus a fallback result. Failures return null, false or an empty
 * sequence, so callers cannot tell a failure from a missing row or an empty match. Queries run
 * without change tracking but with identity resolution, and each write saves at once. Deleting is
 * soft: it clears IsActive. Only GetAllAsync filters on IsActive, so the lookup methods also
 * return soft-deleted enrollments.
 */
using DataLayer;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Models;
using DataLayer.Interfaces;
using DataLayer.Utilities;

namespace DataLayer.Services
{
    public class EnrollmentRepository : IEnrollmentRepository
    {
        /// <summary>
        /// One context serves every method, and each write calls SaveChangesAsync, so any other
        /// pending changes tracked by the same context are saved along with it.
        /// </summary>
        private readonly OnlineEducationContext _context;
        private readonly ILogger<EnrollmentRepository> _logger;

        public EnrollmentRepository(
            OnlineEducationContext context,
            ILogger<EnrollmentRepository> logger)
        {
            _context = context;
            _logger = logger;
        }

        public async Task<Enrollment> GetByIdAsync(Guid id)
        {
            try
            {
                _logger.LogInformation("Retrieving enrollment by ID: {EnrollmentId}", id);

                // The entity comes back detached, so changing it has no effect until it is passed
                // to UpdateAsync, which attaches it again.
                var enrollment = await _context.Enrollments
                    .Where(e => e.Id == id)
                    .AsNoTrackingWithIdentityResolution()
                    .FirstOrDefaultAsync();

                if (enrollment != null)
                {
                    // The full object is logged only when a row was found; a miss logs just the ID
                    // as a warning.
                    LoggingHelper.LogInformationWithObject(_logger, "Enrollment retrieved successfully",
                        "Enrollment", enrollment);
                }
                else
                {
                    _logger.LogWarning("Enrollment not found with ID: {EnrollmentId}", id);
                }

                return enrollment;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByIdAsync for EnrollmentId: {EnrollmentId}", id);
                // Returns null on error, the same value as a row that does not exist.
                return null;
            }
        }

        public async Task<IEnumerable<Enrollment>> GetAllAsync()
        {
            try
            {
                _logger.LogInformation("Retrieving all enrollments");

                // Only active rows are returned here, so enrollments soft-deleted by DeleteAsync
                // are left out, unlike the other queries.
                var enrollments = await _context.Enrollments
                    .Where(x => x.IsActive)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();

                _logger.LogInformation("Retrieved {Count} enrollments", enrollments.Count());
                return enrollments;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetAllAsync");
                // An empty sequence here means either no active rows or a failed query; only the
                // error log tells them apart.
                return Enumerable.Empty<Enrollment>();
            }
        }

        public async Task<Enrollment> AddAsync(Enrollment entity)
        {
            try
            {
                LoggingHelper.LogInformationWithObject(_logger, "Adding new enrollment", "Enrollment", entity);

                _context.Enrollments.Add(entity);
                // The success log runs after the save, so it shows the key and foreign keys as
                // they stand once the row is written.
                await _context.SaveChangesAsync();

                _logger.LogInformation("Enrollment added successfully with ID: {EnrollmentId}, StudentId: {StudentId}, CourseId: {CourseId}",
                    entity.Id, entity.StudentId, entity.CourseId);

                return entity;
            }
            catch (Exception ex)
            {
                LoggingHelper.LogErrorWithObject(_logger, ex, "Error in AddAsync", "Enrollment", entity);
                // Returns null on error, and the entity is still held by the context in the Added
                // state, so a later save on the same context tries to insert it again.
                return null;
            }
        }

        public async Task<Enrollment> UpdateAsync(Enrollment entity)
        {
            try
            {
                LoggingHelper.LogInformationWithObject(_logger, "Updating enrollment", "Enrollment", entity);

                // Update attaches the entity and marks every property modified, so each column is
                // written from the passed object, not just the changed ones. If the context
                // already tracks another instance with the same key, Update throws and the method
                // returns null.
                _context.Enrollments.Update(entity);
                await _context.SaveChangesAsync();

                _logger.LogInformation("Enrollment updated successfully with ID: {EnrollmentId}", entity.Id);
                return entity;
            }
            catch (Exception ex)
            {
                LoggingHelper.LogErrorWithObject(_logger, ex, "Error in UpdateAsync", "Enrollment", entity);
                return null;
            }
        }

        public async Task<bool> DeleteAsync(Guid id)
        {
            try
            {
                _logger.LogInformation("Attempting to soft delete enrollment with ID: {EnrollmentId}", id);

                // This query is tracked, unlike the reads, so the loaded entity is the one whose
                // IsActive change is saved below.
                var entity = await _context.Enrollments
                    .Where(e => e.Id == id)
                    .FirstOrDefaultAsync();

                if (entity == null)
                {
                    _logger.LogWarning("Cannot delete - Enrollment not found with ID: {EnrollmentId}", id);
                    // Also returns false when an exception is caught, so false does not prove the
                    // ID is absent.
                    return false;
                }

                LoggingHelper.LogInformationWithObject(_logger, "Soft deleting enrollment (setting IsActive = false)",
                    "Enrollment", entity);

                // Soft delete
                entity.IsActive = false;
                // Deleting an already inactive enrollment still succeeds and returns true; it only
                // refreshes UpdatedAt.
                entity.UpdatedAt = DateTime.UtcNow;

                _context.Enrollments.Update(entity);
                await _context.SaveChangesAsync();

                _logger.LogInformation("Enrollment soft deleted successfully with ID: {EnrollmentId}", id);
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in DeleteAsync for EnrollmentId: {EnrollmentId}", id);
                return false;
            }
        }

        public async Task<IEnumerable<Enrollment>> GetByCourseIdAsync(Guid courseId)
        {
            try
            {
                _logger.LogInformation("Retrieving enrollments by course ID: {CourseId}", courseId);

                // No IsActive filter: soft-deleted enrollments for the course are included.
                var enrollments = await _context.Enrollments
                    .Where(e => e.CourseId == courseId)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();

                _logger.LogInformation("Found {Count} enrollments for course ID: {CourseId}",
                    enrollments.Count(), courseId);
                return enrollments;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByCourseIdAsync for CourseId: {CourseId}", courseId);
                return Enumerable.Empty<Enrollment>();
            }
        }

        public async Task<IEnumerable<Enrollment>> GetByStudentIdAsync(Guid studentId)
        {
            try
            {
                _logger.LogInformation("Retrieving enrollments by student ID: {StudentId}", studentId);

                // Like the course lookup, this includes inactive enrollments; an unknown student
                // yields an empty list, not an error.
                var enrollments = await _context.Enrollments
                    .Where(e => e.StudentId == studentId)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();

                _logger.LogInformation("Found {Count} enrollments for student ID: {StudentId}",
                    enrollments.Count(), studentId);
                return enrollments;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByStudentIdAsync for StudentId: {StudentId}", studentId);
                return Enumerable.Empty<Enrollment>();
            }
        }

        public async Task<IEnumerable<Enrollment>> GetByEnrolledAtAsync(DateTime enrolledAt)
        {
            try
            {
                _logger.LogInformation("Retrieving enrollments by enrollment date: {EnrolledAt}", enrolledAt);

                // Exact equality, so the argument must match the stored value down to the time of
                // day; passing a date at midnight matches only enrollments recorded at exactly
                // midnight.
                var enrollments = await _context.Enrollments
                    .Where(e => e.EnrolledAt == enrolledAt)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();

                _logger.LogInformation("Found {Count} enrollments at date: {EnrolledAt}",
                    enrollments.Count(), enrolledAt);
                return enrollments;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByEnrolledAtAsync for date: {EnrolledAt}", enrolledAt);
                return Enumerable.Empty<Enrollment>();
            }
        }

        public async Task<IEnumerable<Enrollment>> GetByProgressPercentAsync(decimal progressPercent)
        {
            try
            {
                _logger.LogInformation("Retrieving enrollments by progress percent: {ProgressPercent}", progressPercent);

                // Exact decimal equality, with no range or rounding; 50 matches 50.00 but not
                // 49.99.
                var enrollments = await _context.Enrollments
                    .Where(e => e.ProgressPercent == progressPercent)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();

                _logger.LogInformation("Found {Count} enrollments with progress: {ProgressPercent}%",
                    enrollments.Count(), progressPercent);
                return enrollments;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByProgressPercentAsync for progress: {ProgressPercent}", progressPercent);
                return Enumerable.Empty<Enrollment>();
            }
        }

        public async Task<IEnumerable<Enrollment>> GetByIsCompletedAsync(bool isCompleted)
        {
            try
            {
                _logger.LogInformation("Retrieving enrollments by completion status: {IsCompleted}", isCompleted);

                // Filters only on the completion flag, so both active and soft-deleted enrollments
                // are returned.
                var enrollments = await _context.Enrollments
                    .Where(e => e.IsCompleted == isCompleted)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();

                _logger.LogInformation("Found {Count} enrollments with completion status: {IsCompleted}",
                    enrollments.Count(), isCompleted);
                return enrollments;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByIsCompletedAsync for isCompleted: {IsCompleted}", isCompleted);
                // An empty sequence here means either no matches or a failed query.
                return Enumerable.Empty<Enrollment>();
            }
        }
    }
}
