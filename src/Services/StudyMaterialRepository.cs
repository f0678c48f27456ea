/*
 * Manages study materials through the injected OnlineEducationContext: lookups by key or by a
 * single field, insert, update, and a delete that only marks rows inactive. GetAllAsync is the
 * only read that drops inactive rows, so lookups by id, module, title, type, file URL, duration
 * and creation time also return soft-deleted materials. Every read is an untracked exact-match
 * query whose result count is logged, and every write saves immediately. Exceptions are caught,
 * logged and returned as null, an empty sequence or false, the same values used when nothing
 * matches.
 */
using DataLayer.Interfaces;
using Microsoft.EntityFrameworkCore;
using Models;
using DataLayer;
using Microsoft.Extensions.Logging;
using DataLayer.Utilities;

namespace DataLayer.Services
{
    public class StudyMaterialRepository : IStudyMaterialRepository
    {
        private readonly OnlineEducationContext _context;
        private readonly ILogger<StudyMaterialRepository> _logger;

        public StudyMaterialRepository(OnlineEducationContext context, ILogger<StudyMaterialRepository> logger)
        {
            _context = context;
            _logger = logger;
        }

        /// <summary>
        /// Returns the material whatever its IsActive value, so a soft-deleted id still resolves
        /// here; null means either no row or a failed query.
        /// </summary>
        public async Task<StudyMaterial?> GetByIdAsync(Guid id)
        {
            try
            {
                _logger.LogInformation("Retrieving study material by ID: {StudyMaterialId}", id);
                var studyMaterial = await _context.StudyMaterials
                    .Where(sm => sm.Id == id)
                    .AsNoTrackingWithIdentityResolution()
                    .FirstOrDefaultAsync();

                // The whole object is logged only on a hit; a miss logs just the id as a warning.
                if (studyMaterial != null)
                {
                    LoggingHelper.LogInformationWithObject(_logger, "Study material retrieved successfully", "StudyMaterial", studyMaterial);
                }
                else
                {
                    _logger.LogWarning("Study material not found with ID: {StudyMaterialId}", id);
                }
                return studyMaterial;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByIdAsync for StudyMaterialId: {StudyMaterialId}", id);
                return null;
            }
        }

        /// <summary>
        /// IsActive is the only filter and no ordering is applied, so the list comes back in
        /// whatever order the database returns it.
        /// </summary>
        public async Task<IEnumerable<StudyMaterial>> GetAllAsync()
        {
            try
            {
                _logger.LogInformation("Retrieving all study materials");
                var studyMaterials = await _context.StudyMaterials
                    .AsNoTrackingWithIdentityResolution()
                    .Where(x => x.IsActive)
                    .ToListAsync();
                _logger.LogInformation("Retrieved {Count} study materials", studyMaterials.Count());
                return studyMaterials;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetAllAsync");
                return Enumerable.Empty<StudyMaterial>();
            }
        }

        /// <summary>
        /// Id and Title are logged after the save, when any key generated on insert is set; if the
        /// save throws, the entity stays tracked as Added in this context and null is returned.
        /// </summary>
        public async Task<StudyMaterial?> AddAsync(StudyMaterial entity)
        {
            try
            {
                LoggingHelper.LogInformationWithObject(_logger, "Adding new study material", "StudyMaterial", entity);
                _context.StudyMaterials.Add(entity);
                await _context.SaveChangesAsync();
                _logger.LogInformation("Study material added successfully with ID: {StudyMaterialId}, Title: {Title}", entity.Id, entity.Title);
                return entity;
            }
            catch (Exception ex)
            {
                LoggingHelper.LogErrorWithObject(_logger, ex, "Error in AddAsync", "StudyMaterial", entity);
                return null;
            }
        }

        /// <summary>
        /// Update marks every property modified, so the row is overwritten with all values in
        /// entity, including IsActive; passing an object with IsActive true makes a soft-deleted
        /// material active again.
        /// </summary>
        public async Task<StudyMaterial?> UpdateAsync(StudyMaterial entity)
        {
            try
            {
                LoggingHelper.LogInformationWithObject(_logger, "Updating study material", "StudyMaterial", entity);
                _context.StudyMaterials.Update(entity);
                await _context.SaveChangesAsync();
                _logger.LogInformation("Study material updated successfully with ID: {StudyMaterialId}, Title: {Title}", entity.Id, entity.Title);
                return entity;
            }
            catch (Exception ex)
            {
                LoggingHelper.LogErrorWithObject(_logger, ex, "Error in UpdateAsync", "StudyMaterial", entity);
                return null;
            }
        }

        /// <summary>
        /// Soft delete: the row stays in the table and only IsActive and UpdatedAt change, so
        /// GetAllAsync stops returning it while the other lookups still find it.
        /// </summary>
        public async Task<bool> DeleteAsync(Guid id)
        {
            try
            {
                _logger.LogInformation("Attempting to soft delete study material with ID: {StudyMaterialId}", id);
                // Unlike the reads, this query is tracked, so the flag changes below are saved; an
                // already inactive row is still loaded, so repeating the delete returns true again
                // and refreshes UpdatedAt.
                var studyMaterial = await _context.StudyMaterials.Where(sm => sm.Id == id).FirstOrDefaultAsync();
                if (studyMaterial == null)
                {
                    _logger.LogWarning("Cannot delete - Study material not found with ID: {StudyMaterialId}", id);
                    return false;
                }

                LoggingHelper.LogInformationWithObject(_logger, "Soft deleting study material (setting IsActive = false)", "StudyMaterial", studyMaterial);
                studyMaterial.IsActive = false;
                // The deletion time is stamped in UTC.
                studyMaterial.UpdatedAt = DateTime.UtcNow;
                _context.StudyMaterials.Update(studyMaterial);
                await _context.SaveChangesAsync();
                _logger.LogInformation("Study material soft deleted successfully with ID: {StudyMaterialId}", id);
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in DeleteAsync for StudyMaterialId: {StudyMaterialId}", id);
                return false;
            }
        }

        /// <summary>
        /// Matches on module id alone, with no IsActive filter, so the list includes that module's
        /// soft-deleted materials.
        /// </summary>
        public async Task<IEnumerable<StudyMaterial>> GetByModuleIdAsync(Guid moduleId)
        {
            try
            {
                _logger.LogInformation("Retrieving study materials by module ID: {ModuleId}", moduleId);
                var studyMaterials = await _context.StudyMaterials
                    .Where(s => s.ModuleId == moduleId)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
                _logger.LogInformation("Found {Count} study materials for module ID: {ModuleId}", studyMaterials.Count(), moduleId);
                return studyMaterials;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByModuleIdAsync for ModuleId: {ModuleId}", moduleId);
                return Enumerable.Empty<StudyMaterial>();
            }
        }

        /// <summary>
        /// Exact equality, not a substring match: a title of "Intro" does not find "Intro to
        /// Algebra".
        /// </summary>
        public async Task<IEnumerable<StudyMaterial>> GetByTitleAsync(string title)
        {
            try
            {
                _logger.LogInformation("Retrieving study materials by title: {Title}", title);
                var studyMaterials = await _context.StudyMaterials
                    .Where(s => s.Title == title)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
                _logger.LogInformation("Found {Count} study materials with title: {Title}", studyMaterials.Count(), title);
                return studyMaterials;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByTitleAsync for title: {Title}", title);
                return Enumerable.Empty<StudyMaterial>();
            }
        }

        /// <summary>
        /// Exact match on the type string; many rows can share one type, hence a list.
        /// </summary>
        public async Task<IEnumerable<StudyMaterial>> GetByMaterialTypeAsync(string materialType)
        {
            try
            {
                _logger.LogInformation("Retrieving study materials by type: {MaterialType}", materialType);
                var studyMaterials = await _context.StudyMaterials
                    .Where(s => s.MaterialType == materialType)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
                _logger.LogInformation("Found {Count} study materials of type: {MaterialType}", studyMaterials.Count(), materialType);
                return studyMaterials;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByMaterialTypeAsync for type: {MaterialType}", materialType);
                return Enumerable.Empty<StudyMaterial>();
            }
        }

        /// <summary>
        /// Exact match on FileUrl; only the match count is logged, not the URL itself.
        /// </summary>
        public async Task<IEnumerable<StudyMaterial>> GetByFileUrlAsync(string fileUrl)
        {
            try
            {
                _logger.LogInformation("Retrieving study materials by file URL");
                var studyMaterials = await _context.StudyMaterials
                    .Where(s => s.FileUrl == fileUrl)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
                _logger.LogInformation("Found {Count} study materials with matching file URL", studyMaterials.Count());
                return studyMaterials;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByFileUrlAsync");
                return Enumerable.Empty<StudyMaterial>();
            }
        }

        /// <summary>
        /// The parameter is nullable, and EF Core rewrites the comparison for SQL nulls, so null
        /// returns materials with no duration, while 30 returns only those with exactly 30.
        /// </summary>
        public async Task<IEnumerable<StudyMaterial>> GetByDurationMinutesAsync(int? durationMinutes)
        {
            try
            {
                _logger.LogInformation("Retrieving study materials by duration: {DurationMinutes}", durationMinutes);
                var studyMaterials = await _context.StudyMaterials
                    .Where(s => s.DurationMinutes == durationMinutes)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
                _logger.LogInformation("Found {Count} study materials with duration: {DurationMinutes}", studyMaterials.Count(), durationMinutes);
                return studyMaterials;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByDurationMinutesAsync for duration: {DurationMinutes}", durationMinutes);
                return Enumerable.Empty<StudyMaterial>();
            }
        }

        /// <summary>
        /// Compares the full date and time, so a date at midnight matches only rows created at that
        /// exact instant, not the whole day.
        /// </summary>
        public async Task<IEnumerable<StudyMaterial>> GetByCreatedAtAsync(DateTime createdAt)
        {
            try
            {
                _logger.LogInformation("Retrieving study materials by creation date: {CreatedAt}", createdAt);
                var studyMaterials = await _context.StudyMaterials
                    .Where(s => s.CreatedAt == createdAt)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
                _logger.LogInformation("Found {Count} study materials created at: {CreatedAt}", studyMaterials.Count(), createdAt);
                return studyMaterials;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByCreatedAtAsync for date: {CreatedAt}", createdAt);
                return Enumerable.Empty<StudyMaterial>();
            }
        }
    }
}
