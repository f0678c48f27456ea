/*
 * Generic Guid-keyed create, read, update and delete contract that most entity repositories here
 * extend.
 */
namespace DataLayer.Interfaces;

public interface ICrudRepository<T> where T : class
{
    Task<T> GetByIdAsync(Guid id);
    Task<IEnumerable<T>> GetAllAsync();
    Task<T> AddAsync(T entity);
    Task<T> UpdateAsync(T entity);
    Task<bool> DeleteAsync(Guid id);
}
