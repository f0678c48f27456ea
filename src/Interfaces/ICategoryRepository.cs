/*
 * CRUD plus category lookups by name, slug, parent, active state, and top level.
 */
using Models;

namespace DataLayer.Interfaces;

public interface ICategoryRepository : ICrudRepository<Category>
{
    Task<IEnumerable<Category>> GetByNameAsync(string name);
    Task<IEnumerable<Category>> GetBySlugAsync(string slug);
    /// <summary>
    /// The parent id is nullable, so null is an accepted argument.
    /// </summary>
    Task<IEnumerable<Category>> GetByParentCategoryIdAsync(Guid? parentCategoryId);
    Task<IEnumerable<Category>> GetActiveCategoriesAsync();
    Task<IEnumerable<Category>> GetTopLevelCategoriesAsync();
}
