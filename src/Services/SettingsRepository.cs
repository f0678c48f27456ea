/*
 * Reads and writes Settings rows through the injected OnlineEducationContext. Every method logs
 * any exception and rethrows it with `throw;`, so callers still get the original error and stack
 * trace. Reads are no-tracking, so the entities they return are detached. AddAsync and UpdateAsync
 * stamp UpdatedAt, and GetActiveSettingsAsync and GetAllAsync sort on it, so the most recently
 * saved row comes first.
 */
using DataLayer.Interfaces;
using Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace DataLayer.Services;

public class SettingsRepository : ISettingsRepository
{
    private readonly OnlineEducationContext _context;
    private readonly ILogger<SettingsRepository> _logger;

    public SettingsRepository(OnlineEducationContext context, ILogger<SettingsRepository> logger)
    {
        _context = context;
        _logger = logger;
    }

    /// <summary>
    /// Several rows may be active. Sorting by UpdatedAt descending picks the one saved last: with
    /// two active rows, the later-stamped one wins. Returns null when no row is active.
    /// </summary>
    public async Task<Settings?> GetActiveSettingsAsync()
    {
        try
        {
            return await _context.Settings
                .Where(s => s.IsActive)
                .OrderByDescending(s => s.UpdatedAt)
                .AsNoTrackingWithIdentityResolution()
                .FirstOrDefaultAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting active settings");
            throw;
        }
    }

    /// <summary>
    /// This is a substring match inside the query, and rows with a null PlatformName are skipped by
    /// the explicit null check. When nothing matches, it returns an empty list, not null.
    /// </summary>
    public async Task<IEnumerable<Settings>> GetByPlatformNameAsync(string platformName)
    {
        try
        {
            return await _context.Settings
                .Where(s => s.PlatformName != null && s.PlatformName.Contains(platformName))
                .AsNoTrackingWithIdentityResolution()
                .ToListAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting settings by platform name: {PlatformName}", platformName);
            throw;
        }
    }

    public async Task<IEnumerable<Settings>> GetByInstitutionNameAsync(string institutionName)
    {
        try
        {
            return await _context.Settings
                .Where(s => s.InstitutionName != null && s.InstitutionName.Contains(institutionName))
                .AsNoTrackingWithIdentityResolution()
                .ToListAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting settings by institution name: {InstitutionName}", institutionName);
            throw;
        }
    }

    /// <summary>
    /// A missing id is only logged as a warning and comes back as null. Exceptions are still
    /// rethrown.
    /// </summary>
    public async Task<Settings?> GetByIdAsync(Guid id)
    {
        try
        {
            var settings = await _context.Settings
                .Where(s => s.Id == id)
                .AsNoTrackingWithIdentityResolution()
                .FirstOrDefaultAsync();

            if (settings == null)
            {
                _logger.LogWarning("Settings not found with ID: {Id}", id);
            }

            return settings;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting settings by ID: {Id}", id);
            throw;
        }
    }

    public async Task<IEnumerable<Settings>> GetAllAsync()
    {
        try
        {
            return await _context.Settings
                .OrderByDescending(s => s.UpdatedAt)
                .AsNoTrackingWithIdentityResolution()
                .ToListAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting all settings");
            throw;
        }
    }

    /// <summary>
    /// Both timestamps overwrite whatever the caller set. Id is logged after the save, so the key
    /// assigned during Add or the save is the one recorded.
    /// </summary>
    public async Task<Settings> AddAsync(Settings entity)
    {
        try
        {
            entity.CreatedAt = DateTime.UtcNow;
            entity.UpdatedAt = DateTime.UtcNow;
            _context.Settings.Add(entity);
            await _context.SaveChangesAsync();
            _logger.LogInformation("Settings added with ID: {Id}", entity.Id);
            return entity;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error adding settings");
            throw;
        }
    }

    /// <summary>
    /// Update attaches the detached entity and marks it modified, so all its columns are written.
    /// UpdatedAt is set first so the save stores it, and an active row then moves to the front of
    /// GetActiveSettingsAsync's ordering.
    /// </summary>
    public async Task<Settings> UpdateAsync(Settings entity)
    {
        try
        {
            entity.UpdatedAt = DateTime.UtcNow;
            _context.Settings.Update(entity);
            await _context.SaveChangesAsync();
            _logger.LogInformation("Settings updated with ID: {Id}", entity.Id);
            return entity;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error updating settings with ID: {Id}", entity.Id);
            throw;
        }
    }

    public async Task<bool> DeleteAsync(Guid id)
    {
        try
        {
            // FindAsync looks in the context's tracked entities before querying, and it returns a
            // tracked entity that Remove marks deleted. A missing id returns false instead of
            // throwing.
            var settings = await _context.Settings.FindAsync(id);
            if (settings == null)
            {
                _logger.LogWarning("Settings not found for deletion with ID: {Id}", id);
                return false;
            }

            _context.Settings.Remove(settings);
            await _context.SaveChangesAsync();
            _logger.LogInformation("Settings deleted with ID: {Id}", id);
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error deleting settings with ID: {Id}", id);
            throw;
        }
    }
}
