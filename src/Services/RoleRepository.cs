/*
 * Reads and writes Role rows through OnlineEducationContext. Every data method catches exceptions,
 * logs them and returns null, an empty sequence or false instead of throwing. Queries are
 * untracked, and GetAllAsync alone filters on IsActive, so a role deactivated by DeleteAsync is
 * still returned by the id, name, description and creation-date lookups. Each write saves
 * immediately, and the methods share no state beyond the context.
 */
using DataLayer.Interfaces;
using DataLayer.Utilities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Models;

namespace DataLayer.Services;

public class RoleRepository : IRoleRepository, ICrudRepository<Role>
{
    private readonly OnlineEducationContext _context;
    private readonly ILogger<RoleRepository> _logger;

    public RoleRepository(OnlineEducationContext context, ILogger<RoleRepository> logger)
    {
        _context = context;
        _logger = logger;
    }

    /// <summary>
    /// Null covers both a missing id and a caught exception. An inactive role is still returned.
    /// </summary>
    public async Task<Role> GetByIdAsync(Guid id)
    {
        try
        {
            _logger.LogInformation("Retrieving role by ID: {RoleId}", id);
            
            var result = await _context.Roles
                .AsNoTrackingWithIdentityResolution()
                .Where(r => r.Id == id)
                .FirstOrDefaultAsync();
                
            if (result != null)
                _logger.LogInformationWithObject("Role retrieved successfully", "Role", result);
            else
                _logger.LogWarning("Role not found with ID: {RoleId}", id);
                
            return result;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetByIdAsync for RoleId: {RoleId}", id);
            return null;
        }
    }

    /// <summary>
    /// Only active roles are returned, so this list shrinks when DeleteAsync deactivates a role,
    /// while that role stays reachable by id.
    /// </summary>
    public async Task<IEnumerable<Role>> GetAllAsync()
    {
        try
        {
            _logger.LogInformation("Retrieving all roles");
            
            var results = await _context.Roles
                .AsNoTrackingWithIdentityResolution()
                .Where(x => x.IsActive)
                .ToListAsync();
                
            _logger.LogInformation("Retrieved {Count} roles", results.Count());
            
            return results;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetAllAsync");
            return Enumerable.Empty<Role>();
        }
    }

    /// <summary>
    /// Returns the caller's instance once it is saved, or null if saving throws. The logged Id is
    /// whatever the entity holds after SaveChangesAsync.
    /// </summary>
    public async Task<Role> AddAsync(Role entity)
    {
        try
        {
            _logger.LogInformationWithObject("Adding new role", "Role", entity);
            
            _context.Roles.Add(entity);
            await _context.SaveChangesAsync();
            
            _logger.LogInformation("Role added successfully with ID: {RoleId}", entity.Id);
            
            return entity;
        }
        catch (Exception ex)
        {
            _logger.LogErrorWithObject(ex, "Error in AddAsync", "Role", entity);
            return null;
        }
    }

    /// <summary>
    /// Update marks every property modified, so all columns are written from the supplied object.
    /// If another instance with the same key is already tracked, Update throws and the method
    /// returns null.
    /// </summary>
    public async Task<Role> UpdateAsync(Role entity)
    {
        try
        {
            _logger.LogInformationWithObject("Updating role", "Role", entity);
            
            _context.Roles.Update(entity);
            await _context.SaveChangesAsync();
            
            _logger.LogInformation("Role updated successfully with ID: {RoleId}", entity.Id);
            
            return entity;
        }
        catch (Exception ex)
        {
            _logger.LogErrorWithObject(ex, "Error in UpdateAsync", "Role", entity);
            return null;
        }
    }

    /// <summary>
    /// Deactivates the row rather than removing it. False means either that no such role exists or
    /// that the save failed, and the result alone cannot tell which.
    /// </summary>
    public async Task<bool> DeleteAsync(Guid id)
    {
        try
        {
            _logger.LogInformation("Attempting to soft delete role with ID: {RoleId}", id);
            
            var role = await _context.Roles.FirstOrDefaultAsync(r => r.Id == id);
            if (role == null)
            {
                _logger.LogWarning("Cannot delete - Role not found with ID: {RoleId}", id);
                return false;
            }

            _logger.LogInformationWithObject("Soft deleting role (setting IsActive = false)", "Role", role);
            
            // The role was loaded with tracking, so these assignments would be saved on their own.
            // The Update call also marks all of its columns modified.
            role.IsActive = false;
            role.UpdatedAt = DateTime.UtcNow;
            _context.Roles.Update(role);
            
            await _context.SaveChangesAsync();
            
            _logger.LogInformation("Role soft deleted successfully with ID: {RoleId}", id);
            
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in DeleteAsync for RoleId: {RoleId}", id);
            return false;
        }
    }

    /// <summary>
    /// Name is compared for equality and the result is a list, so several roles come back if more
    /// than one shares the name. Inactive roles are included.
    /// </summary>
    public async Task<IEnumerable<Role>> GetByNameAsync(string name)
    {
        try
        {
            _logger.LogInformation("Retrieving roles by name: {Name}", name);
            
            var results = await _context.Roles
                .AsNoTrackingWithIdentityResolution()
                .Where(r => r.Name == name)
                .ToListAsync();
                
            _logger.LogInformation("Found {Count} roles with name: {Name}", results.Count(), name);
            
            return results;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetByNameAsync for name: {Name}", name);
            return Enumerable.Empty<Role>();
        }
    }

    /// <summary>
    /// Compares the whole description for equality, so a partial phrase matches nothing.
    /// </summary>
    public async Task<IEnumerable<Role>> GetByDescriptionAsync(string description)
    {
        try
        {
            _logger.LogInformation("Retrieving roles by description: {Description}", description);
            
            var results = await _context.Roles
                .AsNoTrackingWithIdentityResolution()
                .Where(r => r.Description == description)
                .ToListAsync();
                
            _logger.LogInformation("Found {Count} roles with description", results.Count());
            
            return results;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetByDescriptionAsync");
            return Enumerable.Empty<Role>();
        }
    }

    /// <summary>
    /// Matches CreatedAt exactly, to the stored precision. For example, a role created at
    /// 10:15:30.250 is not found by passing 10:15:30, so the caller must pass the exact stored
    /// value.
    /// </summary>
    public async Task<IEnumerable<Role>> GetByCreatedAtAsync(DateTime createdAt)
    {
        try
        {
            _logger.LogInformation("Retrieving roles by creation date: {CreatedAt}", createdAt);
            
            var results = await _context.Roles
                .AsNoTrackingWithIdentityResolution()
                .Where(r => r.CreatedAt == createdAt)
                .ToListAsync();
                
            _logger.LogInformation("Found {Count} roles created at: {CreatedAt}", results.Count(), createdAt);
            
            return results;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetByCreatedAtAsync for date: {CreatedAt}", createdAt);
            return Enumerable.Empty<Role>();
        }
    }
}
