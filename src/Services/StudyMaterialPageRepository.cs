/*
 * Reads, adds, updates and deletes study material pages through the injected
 * OnlineEducationContext, logging before and after each database call. Reads use untracked
 * queries, so they return detached snapshots. Each write attaches the passed entity and saves at
 * once. Every method catches any exception, logs it, and returns null, an empty sequence or false,
 * so a caller sees the same value for a missing row as for a database failure. Deletes remove the
 * row outright, unlike the soft delete used for study materials.
 */
using DataLayer.Interfaces;
using Microsoft.EntityFrameworkCore;
using Models;
using DataLayer;
using Microsoft.Extensions.Logging;

namespace DataLayer.Services
{
    public class StudyMaterialPageRepository : IStudyMaterialPageRepository
    {
        private readonly OnlineEducationContext _context;
        private readonly ILogger<StudyMaterialPageRepository> _logger;

        public StudyMaterialPageRepository(OnlineEducationContext context, ILogger<StudyMaterialPageRepository> logger)
        {
            _context = context;
            _logger = logger;
        }

        /// <summary>
        /// Returns the page with this key, or null when no row matches or the query throws; the
        /// page is not tracked, so editing it changes nothing until it is passed to UpdateAsync.
        /// </summary>
        public async Task<StudyMaterialPage?> GetByIdAsync(Guid id)
        {
            try
            {
                _logger.LogInformation("Retrieving study material page by ID: {Id}", id);
                var page = await _context.StudyMaterialPages
                    .AsNoTrackingWithIdentityResolution()
                    .FirstOrDefaultAsync(p => p.Id == id);
                if (page == null)
                {
                    _logger.LogWarning("Study material page not found with ID: {Id}", id);
                }
                return page;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByIdAsync for StudyMaterialPageId: {Id}", id);
                return null;
            }
        }

        /// <summary>
        /// Sorts by content id and then page number, so the pages of one content come out together
        /// in reading order; e.g. A page 2, B page 1, A page 1 come back as A1, A2, B1 when A sorts
        /// before B.
        /// </summary>
        public async Task<IEnumerable<StudyMaterialPage>> GetAllAsync()
        {
            try
            {
                _logger.LogInformation("Retrieving all study material pages");
                return await _context.StudyMaterialPages
                    .AsNoTrackingWithIdentityResolution()
                    .OrderBy(p => p.StudyMaterialContentId)
                    .ThenBy(p => p.PageNumber)
                    .ToListAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetAllAsync for StudyMaterialPage");
                return Enumerable.Empty<StudyMaterialPage>();
            }
        }

        /// <summary>
        /// Filters before sorting; an unknown content id gives an empty list, the same result a
        /// failed query gives.
        /// </summary>
        public async Task<IEnumerable<StudyMaterialPage>> GetByContentIdAsync(Guid studyMaterialContentId)
        {
            try
            {
                _logger.LogInformation("Retrieving pages for StudyMaterialContentId: {ContentId}", studyMaterialContentId);
                return await _context.StudyMaterialPages
                    .Where(p => p.StudyMaterialContentId == studyMaterialContentId)
                    .AsNoTrackingWithIdentityResolution()
                    .OrderBy(p => p.PageNumber)
                    .ToListAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByContentIdAsync for ContentId: {ContentId}", studyMaterialContentId);
                return Enumerable.Empty<StudyMaterialPage>();
            }
        }

        /// <summary>
        /// Id is logged after SaveChangesAsync, so any key set during the insert is shown; if the
        /// save throws, the entity stays tracked as Added in this context and null is returned.
        /// </summary>
        public async Task<StudyMaterialPage?> AddAsync(StudyMaterialPage entity)
        {
            try
            {
                DataLayer.Utilities.LoggingHelper.LogInformationWithObject(_logger, "Adding new study material page", "StudyMaterialPage", entity);
                _context.StudyMaterialPages.Add(entity);
                await _context.SaveChangesAsync();
                _logger.LogInformation("Study material page added with ID: {Id}", entity.Id);
                return entity;
            }
            catch (Exception ex)
            {
                DataLayer.Utilities.LoggingHelper.LogErrorWithObject(_logger, ex, "Error in AddAsync", "StudyMaterialPage", entity);
                return null;
            }
        }

        /// <summary>
        /// Update marks the entity and those reachable from it as modified, so every column is
        /// written; this is what lets a detached page from the read methods be saved back.
        /// </summary>
        public async Task<StudyMaterialPage?> UpdateAsync(StudyMaterialPage entity)
        {
            try
            {
                DataLayer.Utilities.LoggingHelper.LogInformationWithObject(_logger, "Updating study material page", "StudyMaterialPage", entity);
                _context.StudyMaterialPages.Update(entity);
                await _context.SaveChangesAsync();
                _logger.LogInformation("Study material page updated with ID: {Id}", entity.Id);
                return entity;
            }
            catch (Exception ex)
            {
                DataLayer.Utilities.LoggingHelper.LogErrorWithObject(_logger, ex, "Error in UpdateAsync", "StudyMaterialPage", entity);
                return null;
            }
        }

        /// <summary>
        /// Hard delete: FindAsync looks at entities this context already tracks before querying,
        /// then Remove deletes the row; false means the id is unknown or the save failed.
        /// </summary>
        public async Task<bool> DeleteAsync(Guid id)
        {
            try
            {
                _logger.LogInformation("Deleting study material page with ID: {Id}", id);
                var page = await _context.StudyMaterialPages.FindAsync(id);
                if (page == null)
                {
                    _logger.LogWarning("Study material page not found for deletion with ID: {Id}", id);
                    return false;
                }
                _context.StudyMaterialPages.Remove(page);
                await _context.SaveChangesAsync();
                _logger.LogInformation("Study material page deleted with ID: {Id}", id);
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in DeleteAsync for StudyMaterialPageId: {Id}", id);
                return false;
            }
        }
    }
}
