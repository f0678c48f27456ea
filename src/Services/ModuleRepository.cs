/*
 * Reads and writes Module rows through an Entity Framework Core context and logs each call.
 * Queries use AsNoTrackingWithIdentityResolution, so the modules they return are detached from the
 * context. DeleteAsync loads a tracked module and clears IsActive rather than removing the row. No
 * read filters on IsActive, so soft-deleted modules still come back from every query. Every method
 * catches any exception, logs it and returns a neutral value (null, an empty sequence or false),
 * so a failure looks the same to callers as a miss.
 */
using DataLayer.Interfaces;
using DataLayer.Utilities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Models;

namespace DataLayer.Services;

public class ModuleRepository : IModuleRepository
{
    /// <summary>
    /// Every method uses this one context, and each write commits through its own SaveChangesAsync
    /// call. Entities attached by an earlier call stay tracked for later calls on the same
    /// repository instance.
    /// </summary>
    private readonly OnlineEducationContext _context;
    private readonly ILogger<ModuleRepository> _logger;

    public ModuleRepository(OnlineEducationContext context, ILogger<ModuleRepository> logger)
    {
        _context = context;
        _logger = logger;
    }

    public async Task<Module?> GetByIdAsync(Guid id)
    {
        try
        {
            _logger.LogInformation("Retrieving module by ID: {ModuleId}", id);

            // The result is detached, so edits to it are saved only by passing it to UpdateAsync.
            // Inactive modules are not excluded here.
            var module = await _context.Modules
                .AsNoTrackingWithIdentityResolution()
                .Where(m => m.Id == id)
                .FirstOrDefaultAsync();

            if (module != null)
            {
                LoggingHelper.LogInformationWithObject(_logger, "Module retrieved successfully", nameof(Module), module);
            }
            else
            {
                _logger.LogWarning("Module not found with ID: {ModuleId}", id);
            }

            return module;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetByIdAsync for ModuleId: {ModuleId}", id);
            // Null here means the query failed, but the not-found branch above also returns null,
            // so callers cannot tell the two apart.
            return null;
        }
    }

    public async Task<IEnumerable<Module>> GetAllAsync()
    {
        try
        {
            _logger.LogInformation("Retrieving all modules");

            var modules = await _context.Modules
                .AsNoTrackingWithIdentityResolution()
                .ToListAsync();

            _logger.LogInformation("Retrieved {Count} modules", modules.Count());
            return modules;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetAllAsync");
            return Enumerable.Empty<Module>();
        }
    }

    /// <summary>
    /// Returns the same instance after the save, so any key or column values filled in on insert
    /// are visible to the caller. If the save throws, the method returns null and the entity stays
    /// in the context as Added.
    /// </summary>
    public async Task<Module?> AddAsync(Module entity)
    {
        try
        {
            LoggingHelper.LogInformationWithObject(_logger, "Adding new module", nameof(Module), entity);

            _context.Modules.Add(entity);
            await _context.SaveChangesAsync();

            _logger.LogInformation("Module added successfully with ID: {ModuleId}, Title: {Title}", entity.Id, entity.Title);
            return entity;
        }
        catch (Exception ex)
        {
            LoggingHelper.LogErrorWithObject(_logger, ex, "Error in AddAsync", nameof(Module), entity);
            return null;
        }
    }

    public async Task<Module?> UpdateAsync(Module entity)
    {
        try
        {
            LoggingHelper.LogInformationWithObject(_logger, "Updating module", nameof(Module), entity);

            // Update attaches the entity and marks every property modified, so the whole row is
            // written, not just the changed columns. If this context already tracks a different
            // instance with the same key, EF throws and the method returns null.
            _context.Modules.Update(entity);
            await _context.SaveChangesAsync();

            _logger.LogInformation("Module updated successfully with ID: {ModuleId}, Title: {Title}", entity.Id, entity.Title);
            return entity;
        }
        catch (Exception ex)
        {
            LoggingHelper.LogErrorWithObject(_logger, ex, "Error in UpdateAsync", nameof(Module), entity);
            return null;
        }
    }

    public async Task<bool> DeleteAsync(Guid id)
    {
        try
        {
            _logger.LogInformation("Attempting to soft delete module with ID: {ModuleId}", id);

            // Unlike the other queries, this read is tracked, so the IsActive and UpdatedAt
            // changes below are detected on save.
            var module = await _context.Modules.Where(m => m.Id == id).FirstOrDefaultAsync();
            if (module == null)
            {
                _logger.LogWarning("Cannot delete - Module not found with ID: {ModuleId}", id);
                return false;
            }

            LoggingHelper.LogInformationWithObject(_logger, "Soft deleting module (setting IsActive = false)", nameof(Module), module);

            // The row stays in the table, so a second call with the same id finds it again and
            // returns true again.
            module.IsActive = false; // Soft delete
            module.UpdatedAt = DateTime.UtcNow;
            _context.Modules.Update(module);
            await _context.SaveChangesAsync();

            _logger.LogInformation("Module soft deleted successfully with ID: {ModuleId}", id);
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in DeleteAsync for ModuleId: {ModuleId}", id);
            return false;
        }
    }

    public async Task<IEnumerable<Module>> GetByCourseIdAsync(Guid courseId)
    {
        try
        {
            _logger.LogInformation("Retrieving modules by course ID: {CourseId}", courseId);

            var modules = await _context.Modules
                .AsNoTrackingWithIdentityResolution()
                .Where(m => m.CourseId == courseId)
                .ToListAsync();

            _logger.LogInformation("Found {Count} modules for course ID: {CourseId}", modules.Count(), courseId);
            return modules;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetByCourseIdAsync for CourseId: {CourseId}", courseId);
            return Enumerable.Empty<Module>();
        }
    }

    public async Task<IEnumerable<Module>> GetByTitleAsync(string title)
    {
        try
        {
            _logger.LogInformation("Retrieving modules by title: {Title}", title);

            // Exact equality, with no trimming or pattern match. Whether case matters depends on
            // the database column's collation.
            var modules = await _context.Modules
                .AsNoTrackingWithIdentityResolution()
                .Where(m => m.Title == title)
                .ToListAsync();

            _logger.LogInformation("Found {Count} modules with title: {Title}", modules.Count(), title);
            return modules;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetByTitleAsync for title: {Title}", title);
            return Enumerable.Empty<Module>();
        }
    }

    public async Task<IEnumerable<Module>> GetByDescriptionAsync(string description)
    {
        try
        {
            _logger.LogInformation("Retrieving modules by description");

            // Matches on the whole text. EF translates a null argument to an IS NULL test, so
            // passing null finds modules without a description.
            var modules = await _context.Modules
                .AsNoTrackingWithIdentityResolution()
                .Where(m => m.Description == description)
                .ToListAsync();

            _logger.LogInformation("Found {Count} modules with matching description", modules.Count());
            return modules;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetByDescriptionAsync");
            return Enumerable.Empty<Module>();
        }
    }

    public async Task<IEnumerable<Module>> GetBySequenceOrderAsync(int sequenceOrder)
    {
        try
        {
            _logger.LogInformation("Retrieving modules by sequence order: {SequenceOrder}", sequenceOrder);

            // Matches on SequenceOrder alone, whatever the course, so 1 returns every module
            // numbered 1 across all courses.
            var modules = await _context.Modules
                .AsNoTrackingWithIdentityResolution()
                .Where(m => m.SequenceOrder == sequenceOrder)
                .ToListAsync();

            _logger.LogInformation("Found {Count} modules with sequence order: {SequenceOrder}", modules.Count(), sequenceOrder);
            return modules;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetBySequenceOrderAsync for sequenceOrder: {SequenceOrder}", sequenceOrder);
            return Enumerable.Empty<Module>();
        }
    }

    public async Task<IEnumerable<Module>> GetByCreatedAtAsync(DateTime createdAt)
    {
        try
        {
            _logger.LogInformation("Retrieving modules by creation date: {CreatedAt}", createdAt);

            // Exact DateTime equality, including time of day and fractions of a second, so a
            // date-only value matches only modules stamped exactly at midnight.
            var modules = await _context.Modules
                .AsNoTrackingWithIdentityResolution()
                .Where(m => m.CreatedAt == createdAt)
                .ToListAsync();

            _logger.LogInformation("Found {Count} modules created at: {CreatedAt}", modules.Count(), createdAt);
            return modules;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetByCreatedAtAsync for date: {CreatedAt}", createdAt);
            return Enumerable.Empty<Module>();
        }
    }
}
