/*
 * CRUD plus module lookups by course, title, description, sequence order or creation time.
 */
using Models;

namespace DataLayer.Interfaces;

public interface IModuleRepository : ICrudRepository<Module>
{
    Task<IEnumerable<Module>> GetByCourseIdAsync(Guid courseId);
    Task<IEnumerable<Module>> GetByTitleAsync(string title);
    Task<IEnumerable<Module>> GetByDescriptionAsync(string description);
    /// <summary>
    /// Matches a single order value, not a range.
    /// </summary>
    Task<IEnumerable<Module>> GetBySequenceOrderAsync(int sequenceOrder);
    Task<IEnumerable<Module>> GetByCreatedAtAsync(DateTime createdAt);
}
