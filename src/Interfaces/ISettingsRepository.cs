/*
 * CRUD plus settings lookups, either one active settings record or collections by platform or
 * institution name.
 */
using Models;

namespace DataLayer.Interfaces;

public interface ISettingsRepository : ICrudRepository<Settings>
{
    /// <summary>
    /// Null when no active record is found.
    /// </summary>
    Task<Settings?> GetActiveSettingsAsync();
    Task<IEnumerable<Settings>> GetByPlatformNameAsync(string platformName);
    Task<IEnumerable<Settings>> GetByInstitutionNameAsync(string institutionName);
}
