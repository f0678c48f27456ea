/*
 * Stores and queries links between student groups and courses in the GroupCourseEnrollments set of
 * an Entity Framework context. Every method catches any exception, logs it and returns a fallback
 * instead of throwing: null for single results, an empty sequence for lists, false for delete.
 * Reads are not tracked, so an entity loaded here and then changed must go back through
 * UpdateAsync to be saved. Only GetAllAsync and the two GetActive methods filter on IsActive, and
 * DeleteAsync removes the row outright.
 */
using DataLayer.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Models;

namespace DataLayer.Services
{
    public class GroupCourseEnrollmentRepository : IGroupCourseEnrollmentRepository
    {
        /// <summary>
        /// SaveChangesAsync on this context commits every pending change it tracks, including
        /// changes queued by other code sharing the same context instance.
        /// </summary>
        private readonly OnlineEducationContext _context;
        private readonly ILogger<GroupCourseEnrollmentRepository> _logger;

        public GroupCourseEnrollmentRepository(OnlineEducationContext context, ILogger<GroupCourseEnrollmentRepository> logger)
        {
            _context = context;
            _logger = logger;
        }

        /// <summary>
        /// Returns null both when no row has this id and when the query fails, so callers cannot
        /// tell the two apart; inactive enrollments are returned too.
        /// </summary>
        public async Task<GroupCourseEnrollment> GetByIdAsync(Guid id)
        {
            try
            {
                _logger.LogInformation("Retrieving group course enrollment by ID: {Id}", id);
                // Identity-resolving no-tracking means the result is detached from the context, so
                // later edits to it are not saved unless passed to UpdateAsync.
                return await _context.GroupCourseEnrollments
                    .Where(gce => gce.Id == id)
                    .AsNoTrackingWithIdentityResolution()
                    .FirstOrDefaultAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error retrieving group course enrollment {Id}", id);
                return null!;
            }
        }

        /// <summary>
        /// Despite the name, only rows with IsActive set are returned.
        /// </summary>
        public async Task<IEnumerable<GroupCourseEnrollment>> GetAllAsync()
        {
            try
            {
                _logger.LogInformation("Retrieving all group course enrollments");
                return await _context.GroupCourseEnrollments
                    .Where(x => x.IsActive)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error retrieving all group course enrollments");
                return Enumerable.Empty<GroupCourseEnrollment>();
            }
        }

        public async Task<GroupCourseEnrollment> AddAsync(GroupCourseEnrollment entity)
        {
            try
            {
                _logger.LogInformation("Adding group course enrollment for group {GroupId} and course {CourseId}", 
                    entity.StudentGroupId, entity.CourseId);

                // Keeps a caller-supplied id and generates one only for Guid.Empty, so a new
                // entity built without an id still gets a unique key.
                entity.Id = entity.Id == Guid.Empty ? Guid.NewGuid() : entity.Id;
                // An unset EnrolledAt (default(DateTime)) is replaced with the current UTC time;
                // any other value, even one in the future, is stored as given.
                entity.EnrolledAt = entity.EnrolledAt == default ? DateTime.UtcNow : entity.EnrolledAt;

                await _context.GroupCourseEnrollments.AddAsync(entity);
                await _context.SaveChangesAsync();
                return entity;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error adding group course enrollment");
                // If SaveChangesAsync threw, the entity stays in the context as Added, so a later
                // save on the same context tries to insert it again.
                return null!;
            }
        }

        public async Task<GroupCourseEnrollment> UpdateAsync(GroupCourseEnrollment entity)
        {
            try
            {
                _logger.LogInformation("Updating group course enrollment {Id}", entity.Id);
                // Update attaches the entity and marks every property modified, so the whole row
                // is overwritten; if no row has this id, the save affects zero rows, EF throws and
                // the method returns null.
                _context.GroupCourseEnrollments.Update(entity);
                await _context.SaveChangesAsync();
                return entity;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error updating group course enrollment {Id}", entity.Id);
                return null!;
            }
        }

        /// <summary>
        /// Hard delete: the row is removed, unlike the instructor repository, which only clears
        /// IsActive.
        /// </summary>
        public async Task<bool> DeleteAsync(Guid id)
        {
            try
            {
                _logger.LogInformation("Deleting group course enrollment {Id}", id);
                // FindAsync checks entities already tracked by the context before querying the
                // database; a missing id returns false without logging a warning.
                var enrollment = await _context.GroupCourseEnrollments.FindAsync(id);
                if (enrollment == null) return false;

                _context.GroupCourseEnrollments.Remove(enrollment);
                await _context.SaveChangesAsync();
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error deleting group course enrollment {Id}", id);
                return false;
            }
        }

        /// <summary>
        /// Includes inactive enrollments; GetActiveByCourseIdAsync is the filtered form.
        /// </summary>
        public async Task<IEnumerable<GroupCourseEnrollment>> GetByCourseIdAsync(Guid courseId)
        {
            try
            {
                return await _context.GroupCourseEnrollments
                    .Where(gce => gce.CourseId == courseId)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error retrieving enrollments for course {CourseId}", courseId);
                return Enumerable.Empty<GroupCourseEnrollment>();
            }
        }

        /// <summary>
        /// Includes inactive enrollments; GetActiveByGroupIdAsync is the filtered form.
        /// </summary>
        public async Task<IEnumerable<GroupCourseEnrollment>> GetByGroupIdAsync(Guid groupId)
        {
            try
            {
                return await _context.GroupCourseEnrollments
                    .Where(gce => gce.StudentGroupId == groupId)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error retrieving enrollments for group {GroupId}", groupId);
                return Enumerable.Empty<GroupCourseEnrollment>();
            }
        }

        public async Task<GroupCourseEnrollment> GetByGroupAndCourseAsync(Guid groupId, Guid courseId)
        {
            try
            {
                // There is no ordering, so if several rows share this group and course pair, which
                // one comes back is not fixed.
                return await _context.GroupCourseEnrollments
                    .Where(gce => gce.StudentGroupId == groupId && gce.CourseId == courseId)
                    .AsNoTrackingWithIdentityResolution()
                    .FirstOrDefaultAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error retrieving enrollment for group {GroupId} and course {CourseId}", 
                    groupId, courseId);
                return null!;
            }
        }

        /// <summary>
        /// Same query as GetByCourseIdAsync plus the IsActive condition, and it returns an empty
        /// list on error.
        /// </summary>
        public async Task<IEnumerable<GroupCourseEnrollment>> GetActiveByCourseIdAsync(Guid courseId)
        {
            try
            {
                return await _context.GroupCourseEnrollments
                    .Where(gce => gce.CourseId == courseId && gce.IsActive)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error retrieving active enrollments for course {CourseId}", courseId);
                return Enumerable.Empty<GroupCourseEnrollment>();
            }
        }

        public async Task<IEnumerable<GroupCourseEnrollment>> GetActiveByGroupIdAsync(Guid groupId)
        {
            try
            {
                return await _context.GroupCourseEnrollments
                    .Where(gce => gce.StudentGroupId == groupId && gce.IsActive)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error retrieving active enrollments for group {GroupId}", groupId);
                return Enumerable.Empty<GroupCourseEnrollment>();
            }
        }
    }
}
