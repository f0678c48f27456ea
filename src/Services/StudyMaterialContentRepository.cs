/*
 * Stores and loads StudyMaterialContent rows through the EF Core context, and every read eagerly
 * includes the Pages collection so that content arrives with its pages. Each method catches any
 * exception, logs it and returns null, an empty sequence or false instead of throwing. Reads
 * return untracked entities, so changes must be passed back through UpdateAsync to be saved.
 * DeleteAsync removes the row outright rather than flagging it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using DataLayer.Interfaces;
using Models;
using DataLayer.Utilities;

namespace DataLayer.Services
{
    public class StudyMaterialContentRepository : IStudyMaterialContentRepository
    {
        private readonly OnlineEducationContext _context;
        private readonly ILogger<StudyMaterialContentRepository> _logger;

        public StudyMaterialContentRepository(OnlineEducationContext context, ILogger<StudyMaterialContentRepository> logger)
        {
            _context = context;
            _logger = logger;
        }

        public async Task<StudyMaterialContent?> GetByIdAsync(Guid id)
        {
            try
            {
                _logger.LogInformation("Retrieving study material content by ID: {Id}", id);

                // Include loads the pages in the same query, and
                // AsNoTrackingWithIdentityResolution keeps the content and pages untracked while
                // still linking each page to a single parent instance.
                var studyMaterialContent = await _context.StudyMaterialContents
                    .Include(c => c.Pages)
                    .Where(c => c.Id == id)
                    .AsNoTrackingWithIdentityResolution()
                    .FirstOrDefaultAsync();

                if (studyMaterialContent == null)
                {
                    _logger.LogWarning("Study material content not found with ID: {Id}", id);
                }
                return studyMaterialContent;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByIdAsync for StudyMaterialContentId: {Id}", id);
                // An exception also yields null, which the caller cannot tell apart from a missing
                // ID.
                return null;
            }
        }

        public async Task<IEnumerable<StudyMaterialContent>> GetAllAsync()
        {
            try
            {
                _logger.LogInformation("Retrieving all study material contents");
                // Every content row is returned with all its pages, so the result grows with the
                // total page count.
                return await _context.StudyMaterialContents
                    .Include(c => c.Pages)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetAllAsync for StudyMaterialContent");
                return Enumerable.Empty<StudyMaterialContent>();
            }
        }

        public async Task<StudyMaterialContent?> GetByStudyMaterialIdAsync(Guid studyMaterialId)
        {
            try
            {
                _logger.LogInformation("Retrieving study material content for StudyMaterialId: {StudyMaterialId}", studyMaterialId);
                // No ordering is given, so if several contents share one StudyMaterialId, which
                // one is returned is not fixed; no match and a failure both give null.
                return await _context.StudyMaterialContents
                    .Include(c => c.Pages)
                    .Where(c => c.StudyMaterialId == studyMaterialId)
                    .AsNoTrackingWithIdentityResolution()
                    .FirstOrDefaultAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByStudyMaterialIdAsync for StudyMaterialId: {StudyMaterialId}", studyMaterialId);
                return null;
            }
        }

        public async Task<StudyMaterialContent> AddAsync(StudyMaterialContent entity)
        {
            try
            {
                LoggingHelper.LogInformationWithObject(_logger, "Adding new study material content", "StudyMaterialContent", entity);

                // Add also marks reachable Pages that are not yet tracked as Added, so one
                // SaveChangesAsync inserts the content and its pages together.
                _context.StudyMaterialContents.Add(entity);
                await _context.SaveChangesAsync();

                _logger.LogInformation("Study material content added with ID: {Id}", entity.Id);
                return entity;
            }
            catch (Exception ex)
            {
                LoggingHelper.LogErrorWithObject(_logger, ex, "Error in AddAsync", "StudyMaterialContent", entity);
                return null!;
            }
        }

        public async Task<StudyMaterialContent> UpdateAsync(StudyMaterialContent entity)
        {
            try
            {
                LoggingHelper.LogInformationWithObject(_logger, "Updating study material content", "StudyMaterialContent", entity);

                // Update walks the graph: pages with a key set are marked Modified and those whose
                // generated key is unset are marked Added; pages missing from the collection are
                // not deleted by this call.
                _context.StudyMaterialContents.Update(entity);
                await _context.SaveChangesAsync();

                _logger.LogInformation("Study material content updated with ID: {Id}", entity.Id);
                return entity;
            }
            catch (Exception ex)
            {
                LoggingHelper.LogErrorWithObject(_logger, ex, "Error in UpdateAsync", "StudyMaterialContent", entity);
                return null!;
            }
        }

        public async Task<bool> DeleteAsync(Guid id)
        {
            try
            {
                _logger.LogInformation("Deleting study material content with ID: {Id}", id);
                // FindAsync returns an instance this context already tracks before it queries the
                // database, and it does not load Pages.
                var entity = await _context.StudyMaterialContents.FindAsync(id);
                if (entity == null)
                {
                    _logger.LogWarning("Study material content not found for deletion with ID: {Id}", id);
                    return false;
                }

                // Unlike the archive flags used for student groups, this deletes the row; what
                // happens to its pages in the database depends on the delete behaviour configured
                // for the relationship.
                _context.StudyMaterialContents.Remove(entity);
                await _context.SaveChangesAsync();

                _logger.LogInformation("Study material content deleted with ID: {Id}", id);
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in DeleteAsync for StudyMaterialContentId: {Id}", id);
                return false;
            }
        }
    }
}
