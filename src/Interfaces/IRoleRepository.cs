/*
 * CRUD plus role lookups by name, description or creation time, each returning a collection.
 */
using Models;

namespace DataLayer.Interfaces;

public interface IRoleRepository : ICrudRepository<Role>
{
    Task<IEnumerable<Role>> GetByNameAsync(string name);
    Task<IEnumerable<Role>> GetByDescriptionAsync(string description);
    Task<IEnumerable<Role>> GetByCreatedAtAsync(DateTime createdAt);
}
