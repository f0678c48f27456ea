/*
 * Reads and writes UserProfile rows through a shared OnlineEducationContext: lookup by UserId,
 * listing, exact-match searches on one text column, insert, update and soft delete. Every method
 * except the constructor catches any exception, logs it and returns a fallback (null, an empty
 * sequence or false) instead of throwing, so callers must check results. Reads use no-tracking
 * queries. Writes go through the context's change tracker and save at once. Deleting only sets
 * IsActive to false and keeps the row.
 */
using DataLayer.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Models;

namespace DataLayer.Services;

public class UserProfileRepository : IUserProfileRepository
{
    private readonly OnlineEducationContext _context;
    private readonly ILogger<UserProfileRepository> _logger;

    public UserProfileRepository(OnlineEducationContext context, ILogger<UserProfileRepository> logger)
    {
        _context = context;
        _logger = logger;
    }

    /// <summary>
    /// Matches on UserId. Null comes back both when no row has that id and when the query fails, so
    /// callers cannot tell the two apart. The returned instance is untracked, so editing it saves
    /// nothing unless it is passed to UpdateAsync.
    /// </summary>
    public async Task<UserProfile?> GetByIdAsync(Guid id)
    {
        try
        {
            var result = await _context.UserProfiles
                .Where(up => up.UserId == id)
                .AsNoTrackingWithIdentityResolution()
                .FirstOrDefaultAsync();
            
            return result;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetByIdAsync");
            return null;
        }
    }

    public async Task<IEnumerable<UserProfile>> GetAllAsync()
    {
        try
        {
            var result = await _context.UserProfiles
                .AsNoTrackingWithIdentityResolution()
                .ToListAsync();
            
            return result ?? Enumerable.Empty<UserProfile>();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetAllAsync");
            return Enumerable.Empty<UserProfile>();
        }
    }

    /// <summary>
    /// On success the same instance is returned, with any store-generated values filled in by
    /// SaveChangesAsync. On failure the caller gets null even though the return type is
    /// non-nullable.
    /// </summary>
    public async Task<UserProfile> AddAsync(UserProfile entity)
    {
        try
        {
            _context.UserProfiles.Add(entity);
            await _context.SaveChangesAsync();
            return entity;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in AddAsync");
            // Detaching stops the failed insert from staying in the tracker as Added, where the
            // next SaveChangesAsync on this shared context would try it again.
            _context.Entry(entity).State = EntityState.Detached;
            return null!;
        }
    }

    public async Task<UserProfile?> UpdateAsync(UserProfile entity)
    {
        try
        {
            // Update marks the entity and its reachable graph as Modified, so every column is
            // written, not just changed ones. If another instance with the same key is already
            // tracked, Update throws and the method returns null.
            _context.UserProfiles.Update(entity);
            await _context.SaveChangesAsync();
            return entity;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in UpdateAsync");
            return null;
        }
    }

    public async Task<bool> DeleteAsync(Guid id)
    {
        try
        {
            _logger.LogInformation("Attempting to soft delete user profile with ID: {UserProfileId}", id);
            // This query is tracked, unlike the reads, so the changes below are saved by
            // SaveChangesAsync. Inactive profiles still match, so deleting the same id twice
            // returns true both times.
            var userProfile = await _context.UserProfiles.FirstOrDefaultAsync(up => up.UserId == id);
            if (userProfile == null)
            {
                _logger.LogWarning("Cannot delete - User profile not found with ID: {UserProfileId}", id);
                return false;
            }
            
            _logger.LogInformation("Soft deleting user profile (setting IsActive = false) with ID: {UserProfileId}", id);
            // For user profiles, we deactivate by setting IsActive = false
            userProfile.IsActive = false;
            // The timestamp is stored in UTC to match the other writes' clock.
            userProfile.UpdatedAt = DateTime.UtcNow;
            _context.UserProfiles.Update(userProfile);
            await _context.SaveChangesAsync();
            _logger.LogInformation("User profile soft deleted successfully with ID: {UserProfileId}", id);
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in DeleteAsync for UserProfileId: {UserProfileId}", id);
            return false;
        }
    }


    /// <summary>
    /// Uses exact equality translated to SQL, so no partial match is made. Whether "anna" matches
    /// "Anna" depends on the database collation.
    /// </summary>
    public async Task<IEnumerable<UserProfile>> GetByFirstNameAsync(string firstName)
    {
        try
        {
            var result = await _context.UserProfiles
                .Where(u => u.FirstName == firstName)
                .AsNoTrackingWithIdentityResolution()
                .ToListAsync();
            
            return result ?? Enumerable.Empty<UserProfile>();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetByFirstNameAsync");
            return Enumerable.Empty<UserProfile>();
        }
    }

    public async Task<IEnumerable<UserProfile>> GetByLastNameAsync(string lastName)
    {
        try
        {
            var result = await _context.UserProfiles
                .Where(u => u.LastName == lastName)
                .AsNoTrackingWithIdentityResolution()
                .ToListAsync();
            
            return result ?? Enumerable.Empty<UserProfile>();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetByLastNameAsync");
            return Enumerable.Empty<UserProfile>();
        }
    }

    /// <summary>
    /// Compares the whole Bio text for equality, so it finds only profiles whose bio is exactly the
    /// given string.
    /// </summary>
    public async Task<IEnumerable<UserProfile>> GetByBioAsync(string bio)
    {
        try
        {
            var result = await _context.UserProfiles
                .Where(u => u.Bio == bio)
                .AsNoTrackingWithIdentityResolution()
                .ToListAsync();
            
            return result ?? Enumerable.Empty<UserProfile>();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetByBioAsync");
            return Enumerable.Empty<UserProfile>();
        }
    }

    /// <summary>
    /// Also an exact whole-string match, so the same image URL with different casing or a query
    /// string may not match.
    /// </summary>
    public async Task<IEnumerable<UserProfile>> GetByProfileImageUrlAsync(string profileImageUrl)
    {
        try
        {
            var result = await _context.UserProfiles
                .Where(u => u.ProfileImageUrl == profileImageUrl)
                .AsNoTrackingWithIdentityResolution()
                .ToListAsync();
            
            return result ?? Enumerable.Empty<UserProfile>();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetByProfileImageUrlAsync");
            return Enumerable.Empty<UserProfile>();
        }
    }
}
