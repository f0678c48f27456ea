/*
 * CRUD plus instructor lookup by user id, returned as a collection.
 */
using Models;

namespace DataLayer.Interfaces;

public interface IInstructorRepository : ICrudRepository<Instructor>
{
    Task<IEnumerable<Instructor>> GetByUserIdAsync(Guid userId);
}
