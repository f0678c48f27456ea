/*
 * Reads and writes ClientInformation rows through an Entity Framework Core context, and every
 * method logs any exception and rethrows it unchanged. Queries return untracked entities, sorted
 * by name or by subscription end date. They filter on active state, code, domain, tier,
 * subscription dates or the ParentId link that forms a client hierarchy. AddAsync and DeleteAsync
 * only stage changes in the shared context, while UpdateAsync calls SaveChangesAsync, which also
 * writes anything staged earlier on that same context.
 */
using Microsoft.EntityFrameworkCore;
using Models;
using Microsoft.Extensions.Logging;

namespace DataLayer.Services
{
    public class ClientInformationRepository
    {
        /// <summary>
        /// Shared by every method, so changes staged by AddAsync or DeleteAsync stay pending here
        /// until something saves this context; the repository never disposes it.
        /// </summary>
        private readonly OnlineEducationContext _context;
        private readonly ILogger<ClientInformationRepository> _logger;

        public ClientInformationRepository(OnlineEducationContext context, ILogger<ClientInformationRepository> logger) 
        {
            _context = context;
            _logger = logger;
        }

        public async Task<IEnumerable<ClientInformation>> GetAllAsync()
        {
            try
            {
                // With no-tracking and identity resolution, the returned entities are detached
                // from the context, and rows with the same key share one instance within this
                // query. Editing them has no effect until they are passed to UpdateAsync.
                var result = await _context.Set<ClientInformation>()
                    .OrderBy(s => s.Name)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
                
                return result;
            }
            catch (Exception ex)
            {
                // Logs with the exception attached, then uses a bare throw so the caller gets the
                // original exception and stack trace.
                _logger.LogError(ex, "Error retrieving all ClientInformations");
                throw;
            }
        }

        public async Task<ClientInformation?> GetByIdAsync(Guid id)
        {
            try
            {
                // Returns null when no row has this id, and DeleteAsync relies on that.
                var result = await _context.ClientInformations
                    .Where(s => s.Id == id)
                    .AsNoTrackingWithIdentityResolution()
                    .FirstOrDefaultAsync();
                
                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error retrieving ClientInformation with ID: {Id}", id);
                throw;
            }
        }

        public async Task AddAsync(ClientInformation entity)
        {
            try
            {
                // The two timestamps come from separate clock reads, so UpdatedAt may be a tick
                // later than CreatedAt.
                entity.CreatedAt = DateTime.UtcNow;
                entity.UpdatedAt = DateTime.UtcNow;
                
                // Only marks the entity as Added in the context; the row is inserted when
                // SaveChangesAsync next runs on this context, for example inside UpdateAsync. The
                // Id logged below is whatever the entity holds at this point.
                await _context.Set<ClientInformation>().AddAsync(entity);
                _logger.LogInformation("Added new ClientInformation: {Name} (ID: {Id})", entity.Name, entity.Id);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error adding ClientInformation: {Name}", entity.Name);
                throw;
            }
        }

        public async Task UpdateAsync(ClientInformation entity)
        {
            try
            {
                entity.UpdatedAt = DateTime.UtcNow;
                // Update attaches the entity and marks it and its reachable graph as Modified, so
                // all columns are written, not just the changed ones. This works on the detached
                // entities returned by the read methods.
                _context.ClientInformations.Update(entity);
                
                // Saves every pending change in the context, including adds or removes staged
                // earlier by AddAsync or DeleteAsync.
                await _context.SaveChangesAsync();
                _logger.LogInformation("Updated ClientInformation: {Name} (ID: {Id})", entity.Name, entity.Id);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error updating ClientInformation with ID: {Id}", entity.Id);
                throw;
            }
        }

        public async Task DeleteAsync(Guid id)
        {
            try
            {
                // The entity comes back untracked; Remove then attaches it and marks it Deleted.
                // The delete runs at the next save on this context. An unknown id does nothing and
                // raises no error.
                var entity = await GetByIdAsync(id);
                if (entity != null)
                {
                    _context.Set<ClientInformation>().Remove(entity);
                    _logger.LogInformation("Deleted ClientInformation: {Name} (ID: {Id})", entity.Name, entity.Id);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error deleting ClientInformation with ID: {Id}", id);
                throw;
            }
        }

        public async Task<IEnumerable<ClientInformation>> GetActiveClientInformationsAsync()
        {
            try
            {
                // Only rows with IsActive set are returned, ordered by Name.
                var result = await _context.Set<ClientInformation>()
                    .Where(s => s.IsActive)
                    .OrderBy(s => s.Name)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
                
                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error retrieving active ClientInformations");
                throw;
            }
        }

        public async Task<ClientInformation?> GetByCodeAsync(string ClientInformationCode)
        {
            try
            {
                // There is no ordering, so if several rows share a code, which one is returned is
                // not fixed. A code that matches nothing returns null.
                var result = await _context.Set<ClientInformation>()
                    .Where(s => s.ClientInformationCode == ClientInformationCode)
                    .AsNoTrackingWithIdentityResolution()
                    .FirstOrDefaultAsync();
                
                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error retrieving ClientInformation with code: {Code}", ClientInformationCode);
                throw;
            }
        }

        public async Task<ClientInformation?> GetByDomainAsync(string domain)
        {
            try
            {
                // Same lookup as by code, but on Domain: the first match is returned, or null when
                // none matches.
                var result = await _context.Set<ClientInformation>()
                    .Where(s => s.Domain == domain)
                    .AsNoTrackingWithIdentityResolution()
                    .FirstOrDefaultAsync();
                
                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error retrieving ClientInformation with domain: {Domain}", domain);
                throw;
            }
        }

        public async Task<IEnumerable<ClientInformation>> GetExpiringSubscriptionsAsync(int daysThreshold)
        {
            try
            {
                // The window is (now, now + daysThreshold]. With 7, an active client whose end
                // falls three days from now is kept, while one ending eight days from now, or
                // yesterday, is not. A zero or negative threshold puts the upper bound no later
                // than the lower one, so nothing matches. Rows with no end date are always left
                // out.
                var thresholdDate = DateTime.UtcNow.AddDays(daysThreshold);
                var result = await _context.Set<ClientInformation>()
                    .Where(s => s.IsActive && 
                                s.SubscriptionEndDate.HasValue && 
                                s.SubscriptionEndDate.Value <= thresholdDate &&
                                s.SubscriptionEndDate.Value > DateTime.UtcNow)
                    .OrderBy(s => s.SubscriptionEndDate)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
                
                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error retrieving ClientInformations with expiring subscriptions");
                throw;
            }
        }

        public async Task<IEnumerable<ClientInformation>> GetExpiredClientInformationsAsync()
        {
            try
            {
                // Unlike the expiring query, this does not check IsActive, so inactive clients
                // appear too. An end date exactly equal to the current time fails both this strict
                // less-than and the expiring query's greater-than.
                var result = await _context.Set<ClientInformation>()
                    .Where(s => s.SubscriptionEndDate.HasValue && 
                                s.SubscriptionEndDate.Value < DateTime.UtcNow)
                    .OrderBy(s => s.SubscriptionEndDate)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
                
                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error retrieving expired ClientInformations");
                throw;
            }
        }

        public async Task<IEnumerable<ClientInformation>> GetBySubscriptionTierAsync(string tier)
        {
            try
            {
                // The tier is compared as an exact string, so matching follows the database
                // column's collation.
                var result = await _context.Set<ClientInformation>()
                    .Where(s => s.SubscriptionTier == tier)
                    .OrderBy(s => s.Name)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
                
                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error retrieving ClientInformations with tier: {Tier}", tier);
                throw;
            }
        }

        public async Task<bool> ClientInformationCodeExistsAsync(string ClientInformationCode, Guid? excludeId = null)
        {
            try
            {
                // Only AnyAsync runs against the database, so no entities are loaded or tracked.
                var query = _context.Set<ClientInformation>()
                    .Where(s => s.ClientInformationCode == ClientInformationCode);

                // Passing the id of the record being edited keeps that record from counting as its
                // own duplicate. Without it, re-saving an unchanged code would report that the
                // code exists.
                if (excludeId.HasValue)
                {
                    query = query.Where(s => s.Id != excludeId.Value);
                }

                return await query.AnyAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error checking if ClientInformation code exists: {Code}", ClientInformationCode);
                throw;
            }
        }

        public async Task<bool> DomainExistsAsync(string domain, Guid? excludeId = null)
        {
            try
            {
                // Works like the code check, but on Domain.
                var query = _context.Set<ClientInformation>()
                    .Where(s => s.Domain == domain);

                if (excludeId.HasValue)
                {
                    query = query.Where(s => s.Id != excludeId.Value);
                }

                return await query.AnyAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error checking if domain exists: {Domain}", domain);
                throw;
            }
        }

        public async Task<IEnumerable<ClientInformation>> GetRootClientsAsync()
        {
            try
            {
                // Root clients are those with a null ParentId, so this lists the top level of the
                // hierarchy.
                var result = await _context.Set<ClientInformation>()
                    .Where(c => c.ParentId == null)
                    .OrderBy(c => c.Name)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
                
                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error retrieving root ClientInformations");
                throw;
            }
        }

        public async Task<IEnumerable<ClientInformation>> GetChildrenAsync(Guid parentId)
        {
            try
            {
                // Returns only direct children, one level down. Grandchildren need another call
                // with each child's Id.
                var result = await _context.Set<ClientInformation>()
                    .Where(c => c.ParentId == parentId)
                    .OrderBy(c => c.Name)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
                
                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error retrieving children for ClientInformation ID: {ParentId}", parentId);
                throw;
            }
        }

        public async Task<ClientInformation?> GetWithChildrenAsync(Guid id)
        {
            try
            {
                // Include loads only the immediate Children collection, and deeper levels stay
                // unloaded. Identity resolution keeps any duplicate references within the result
                // pointing at single instances.
                var result = await _context.Set<ClientInformation>()
                    .Include(c => c.Children)
                    .Where(c => c.Id == id)
                    .AsNoTrackingWithIdentityResolution()
                    .FirstOrDefaultAsync();
                
                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error retrieving ClientInformation with children for ID: {Id}", id);
                throw;
            }
        }
    }
}
