/*
 * Reads and writes StudentGroup rows through the EF Core context. Each public method wraps its
 * work in a try/catch that logs the outcome and turns any exception into a neutral result: null,
 * an empty sequence or false. Read methods filter the StudentGroups set by one column or a pair of
 * flags and return entities the context does not track, so edits to them are saved only if passed
 * back to UpdateAsync. Deletion is logical: DeleteAsync changes the active and archived flags.
 * Only GetPublicGroupsAsync and GetActiveGroupsAsync filter on those flags.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using DataLayer.Interfaces;
using Models;
using DataLayer.Utilities;

namespace DataLayer.Services
{
    public class StudentGroupRepository : IStudentGroupRepository
    {
        /// <summary>
        /// Every method shares this one context, so an instance has the same lifetime and threading
        /// limits as the context it is given; EF Core contexts do not support concurrent
        /// operations.
        /// </summary>
        private readonly OnlineEducationContext _context;
        private readonly ILogger<StudentGroupRepository> _logger;

        /// <summary>
        /// Both dependencies are stored as given, with no null check, so a null context only shows
        /// up later as an exception inside each method's try block, which then returns that
        /// method's failure value.
        /// </summary>
        public StudentGroupRepository(OnlineEducationContext context, ILogger<StudentGroupRepository> logger)
        {
            _context = context;
            _logger = logger;
        }

        public async Task<StudentGroup?> GetByIdAsync(Guid id)
        {
            try
            {
                _logger.LogInformation("Retrieving student group by ID: {StudentGroupId}", id);
                
                // AsNoTrackingWithIdentityResolution returns entities the context does not track,
                // while still giving one instance per key within this query; a caller that edits
                // the result must send it through UpdateAsync to save it.
                var studentGroup = await _context.StudentGroups
                    .Where(sg => sg.Id == id)
                    .AsNoTrackingWithIdentityResolution()
                    .FirstOrDefaultAsync();
                
                if (studentGroup != null)
                {
                    LoggingHelper.LogInformationWithObject(_logger, "Student group retrieved successfully", "StudentGroup", studentGroup);
                }
                else
                {
                    _logger.LogWarning("Student group not found with ID: {StudentGroupId}", id);
                }
                
                return studentGroup;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByIdAsync for StudentGroupId: {StudentGroupId}", id);
                // An exception, such as a lost connection, also yields null, so the return value
                // alone cannot tell a failed query from a missing group; only the log entry (error
                // versus warning) differs.
                return null;
            }
        }

        public async Task<IEnumerable<StudentGroup>> GetAllAsync()
        {
            try
            {
                _logger.LogInformation("Retrieving all student groups");
                
                // No IsActive or IsArchived filter is applied, so groups archived by DeleteAsync
                // are included.
                var studentGroups = await _context.StudentGroups
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
                
                // Count() here reads the materialised list's count and does not run a second
                // query.
                _logger.LogInformation("Retrieved {Count} student groups", studentGroups.Count());
                return studentGroups;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetAllAsync");
                // On failure the caller receives an empty sequence, the same result as an empty
                // table.
                return Enumerable.Empty<StudentGroup>();
            }
        }

        public async Task<StudentGroup> AddAsync(StudentGroup entity)
        {
            try
            {
                LoggingHelper.LogInformationWithObject(_logger, "Adding new student group", "StudentGroup", entity);
                
                // Add marks the entity and any new entities reachable from it as Added; after
                // SaveChangesAsync, any generated key value is set on the entity before it is
                // logged and returned.
                _context.StudentGroups.Add(entity);
                await _context.SaveChangesAsync();
                
                _logger.LogInformation("Student group added successfully with ID: {StudentGroupId}, Name: {Name}", 
                    entity.Id, entity.Name);
                
                return entity;
            }
            catch (Exception ex)
            {
                LoggingHelper.LogErrorWithObject(_logger, ex, "Error in AddAsync", "StudentGroup", entity);
                // Failures return null although the declared return type is non-nullable, so
                // callers need to test the result before using it.
                return null!;
            }
        }

        public async Task<StudentGroup> UpdateAsync(StudentGroup entity)
        {
            try
            {
                LoggingHelper.LogInformationWithObject(_logger, "Updating student group", "StudentGroup", entity);
                
                // Update attaches the given instance, such as one loaded untracked by the read
                // methods, and marks every property Modified, so every column is written from it
                // and a value the caller left unset overwrites the stored one. If the context
                // already tracks another instance with the same key, Update throws and the method
                // returns null.
                _context.StudentGroups.Update(entity);
                await _context.SaveChangesAsync();
                
                _logger.LogInformation("Student group updated successfully with ID: {StudentGroupId}, Name: {Name}", 
                    entity.Id, entity.Name);
                
                return entity;
            }
            catch (Exception ex)
            {
                LoggingHelper.LogErrorWithObject(_logger, ex, "Error in UpdateAsync", "StudentGroup", entity);
                return null!;
            }
        }

        public async Task<bool> DeleteAsync(Guid id)
        {
            try
            {
                _logger.LogInformation("Attempting to soft delete student group with ID: {StudentGroupId}", id);
                
                // Unlike the read methods this query is tracked, so the flag changes below are
                // made on an instance the context is watching.
                var studentGroup = await _context.StudentGroups
                    .Where(sg => sg.Id == id)
                    .FirstOrDefaultAsync();
                    
                if (studentGroup == null)
                {
                    _logger.LogWarning("Cannot delete - Student group not found with ID: {StudentGroupId}", id);
                    return false;
                }

                LoggingHelper.LogInformationWithObject(_logger, "Soft deleting student group (setting IsActive = false)", "StudentGroup", studentGroup);
                
                // The row is kept: IsActive false drops it from GetPublicGroupsAsync and
                // IsArchived true drops it from GetActiveGroupsAsync, while GetByIdAsync,
                // GetAllAsync and the column filters still return it. Deleting an already archived
                // group succeeds again and refreshes ArchivedAt.
                studentGroup.IsActive = false;
                studentGroup.IsArchived = true;
                // Both timestamps use UTC but are read separately, so ArchivedAt and UpdatedAt can
                // differ by a few ticks.
                studentGroup.ArchivedAt = DateTime.UtcNow;
                studentGroup.UpdatedAt = DateTime.UtcNow;
                
                // The entity is already tracked, so this Update call marks every column modified
                // rather than only the four that changed.
                _context.StudentGroups.Update(studentGroup);
                await _context.SaveChangesAsync();
                
                _logger.LogInformation("Student group soft deleted successfully with ID: {StudentGroupId}", id);
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in DeleteAsync for StudentGroupId: {StudentGroupId}", id);
                // false covers both a missing ID and a failed save; only the log level tells them
                // apart.
                return false;
            }
        }

        public async Task<IEnumerable<StudentGroup>> GetByNameAsync(string name)
        {
            try
            {
                _logger.LogInformation("Retrieving student groups by name: {Name}", name);
                
                // Contains becomes a SQL pattern match, so case sensitivity follows the database
                // collation, and an empty name matches every group, archived ones included.
                var studentGroups = await _context.StudentGroups
                    .Where(sg => sg.Name.Contains(name))
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
                
                _logger.LogInformation("Found {Count} student groups with name containing: {Name}", studentGroups.Count(), name);
                return studentGroups;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByNameAsync for name: {Name}", name);
                return Enumerable.Empty<StudentGroup>();
            }
        }

        public async Task<IEnumerable<StudentGroup>> GetByCourseIdAsync(Guid courseId)
        {
            try
            {
                _logger.LogInformation("Retrieving student groups by course ID: {CourseId}", courseId);
                
                var studentGroups = await _context.StudentGroups
                    .Where(sg => sg.CourseId == courseId)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
                
                _logger.LogInformation("Found {Count} student groups for course ID: {CourseId}", studentGroups.Count(), courseId);
                return studentGroups;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByCourseIdAsync for CourseId: {CourseId}", courseId);
                return Enumerable.Empty<StudentGroup>();
            }
        }

        public async Task<IEnumerable<StudentGroup>> GetByModuleIdAsync(Guid? moduleId)
        {
            try
            {
                _logger.LogInformation("Retrieving student groups by module ID: {ModuleId}", moduleId);
                
                // When moduleId is null, EF Core translates the comparison to IS NULL, so the call
                // returns groups with no module rather than none.
                var studentGroups = await _context.StudentGroups
                    .Where(sg => sg.ModuleId == moduleId)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
                
                _logger.LogInformation("Found {Count} student groups for module ID: {ModuleId}", studentGroups.Count(), moduleId);
                return studentGroups;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByModuleIdAsync for ModuleId: {ModuleId}", moduleId);
                return Enumerable.Empty<StudentGroup>();
            }
        }

        public async Task<IEnumerable<StudentGroup>> GetByCreatedByAsync(Guid createdBy)
        {
            try
            {
                _logger.LogInformation("Retrieving student groups by creator: {CreatedBy}", createdBy);
                
                var studentGroups = await _context.StudentGroups
                    .Where(sg => sg.CreatedBy == createdBy)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
                
                _logger.LogInformation("Found {Count} student groups created by: {CreatedBy}", studentGroups.Count(), createdBy);
                return studentGroups;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByCreatedByAsync for CreatedBy: {CreatedBy}", createdBy);
                return Enumerable.Empty<StudentGroup>();
            }
        }

        public async Task<IEnumerable<StudentGroup>> GetByInstructorIdAsync(Guid? instructorId)
        {
            try
            {
                _logger.LogInformation("Retrieving student groups by instructor: {InstructorId}", instructorId);
                
                // As with the module filter, a null instructorId returns the groups that have no
                // instructor.
                var studentGroups = await _context.StudentGroups
                    .Where(sg => sg.InstructorId == instructorId)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
                
                _logger.LogInformation("Found {Count} student groups for instructor: {InstructorId}", studentGroups.Count(), instructorId);
                return studentGroups;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByInstructorIdAsync for InstructorId: {InstructorId}", instructorId);
                return Enumerable.Empty<StudentGroup>();
            }
        }

        public async Task<IEnumerable<StudentGroup>> GetByGroupTypeAsync(string groupType)
        {
            try
            {
                _logger.LogInformation("Retrieving student groups by type: {GroupType}", groupType);
                
                // GroupType is matched exactly with =, unlike the partial match in GetByNameAsync;
                // case handling again depends on the collation.
                var studentGroups = await _context.StudentGroups
                    .Where(sg => sg.GroupType == groupType)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
                
                _logger.LogInformation("Found {Count} student groups of type: {GroupType}", studentGroups.Count(), groupType);
                return studentGroups;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByGroupTypeAsync for GroupType: {GroupType}", groupType);
                return Enumerable.Empty<StudentGroup>();
            }
        }

        public async Task<IEnumerable<StudentGroup>> GetPublicGroupsAsync()
        {
            try
            {
                _logger.LogInformation("Retrieving public student groups");
                
                var studentGroups = await _context.StudentGroups
                    .Where(sg => sg.IsPublic && sg.IsActive)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
                
                _logger.LogInformation("Found {Count} public student groups", studentGroups.Count());
                return studentGroups;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetPublicGroupsAsync");
                return Enumerable.Empty<StudentGroup>();
            }
        }

        public async Task<IEnumerable<StudentGroup>> GetActiveGroupsAsync()
        {
            try
            {
                _logger.LogInformation("Retrieving active student groups");
                
                var studentGroups = await _context.StudentGroups
                    .Where(sg => sg.IsActive && !sg.IsArchived)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
                
                _logger.LogInformation("Found {Count} active student groups", studentGroups.Count());
                return studentGroups;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetActiveGroupsAsync");
                return Enumerable.Empty<StudentGroup>();
            }
        }
    }
}
