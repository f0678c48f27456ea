/*
 * Reads and writes categories through the Entity Framework context and logs the start and outcome
 * of each call, often with the whole entity passed to LoggingHelper. Deletion is soft: DeleteAsync
 * clears IsActive. Only GetAllAsync, GetActiveCategoriesAsync and GetTopLevelCategoriesAsync
 * filter on that flag, so lookups by id, name, slug or parent also return inactive rows. Errors
 * are logged and turned into null, false or an empty sequence, except in GetByIdAsync, which
 * rethrows. AddAsync and UpdateAsync attach the caller's own object instead of copying fields onto
 * a loaded one.
 */
using DataLayer.Interfaces;
using DataLayer.Utilities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Models;
using System.Linq.Expressions;

namespace DataLayer.Services
{
    public class CategoryRepository : ICategoryRepository
    {
        private readonly OnlineEducationContext _context;
        private readonly ILogger<CategoryRepository> _logger;

        public CategoryRepository(OnlineEducationContext context, ILogger<CategoryRepository> logger)
        {
            _context = context;
            _logger = logger;
        }

        public async Task<Category?> GetByIdAsync(Guid id)
        {
            try
            {
                _logger.LogInformation("Retrieving category by ID: {CategoryId}", id);
                
                // Also returns inactive categories. The result is not tracked, so edits to it are
                // saved only by passing it to UpdateAsync.
                var category = await _context.Categories
                    .AsNoTrackingWithIdentityResolution()
                    .Where(c => c.Id == id)
                    .FirstOrDefaultAsync();

                if (category != null)
                {
                    LoggingHelper.LogInformationWithObject(_logger, "Category retrieved successfully", "Category", category);
                }
                else
                {
                    _logger.LogWarning("Category not found with ID: {CategoryId}", id);
                }

                return category;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByIdAsync for CategoryId: {CategoryId}", id);
                // Rethrowing means a null result from this method can only mean that no row has
                // this id, while database failures reach the caller as exceptions.
                throw;
            }
        }

        public async Task<IEnumerable<Category>> GetAllAsync()
        {
            try
            {
                _logger.LogInformation("Retrieving all categories");
                
                // Uses the same filter as GetActiveCategoriesAsync but applies no ordering, so
                // rows come back in whatever order the database returns them.
                var categories = await _context.Categories
                    .AsNoTrackingWithIdentityResolution()
                    .Where(x => x.IsActive == true)
                    .ToListAsync();

                _logger.LogInformation("Retrieved {Count} categories", categories.Count());
                return categories;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetAllAsync");
                return Enumerable.Empty<Category>();
            }
        }

        public async Task<Category?> AddAsync(Category entity)
        {
            try
            {
                LoggingHelper.LogInformationWithObject(_logger, "Adding new category", "Category", entity);
                
                // Nothing in this method assigns Id, timestamps or IsActive, so they are saved as
                // the caller or the model configuration leaves them.
                _context.Categories.Add(entity);
                await _context.SaveChangesAsync();
                
                _logger.LogInformation("Category added successfully with ID: {CategoryId}, Name: {Name}", 
                    entity.Id, entity.Name);
                return entity;
            }
            catch (Exception ex)
            {
                LoggingHelper.LogErrorWithObject(_logger, ex, "Error in AddAsync", "Category", entity);
                // Detaching removes the failed insert from the change tracker, so a later
                // SaveChangesAsync on the same context does not try to insert it again.
                _context.Entry(entity).State = EntityState.Detached;
                return null;
            }
        }

        public async Task<Category?> UpdateAsync(Category entity)
        {
            try
            {
                LoggingHelper.LogInformationWithObject(_logger, "Updating category", "Category", entity);
                
                // Update marks the caller's object as Modified, so all its columns are written as
                // given, including IsActive and UpdatedAt, which this method does not refresh. If
                // the context already tracks a different instance with the same key, Update throws
                // and the method returns null.
                _context.Categories.Update(entity);
                await _context.SaveChangesAsync();
                
                _logger.LogInformation("Category updated successfully with ID: {CategoryId}, Name: {Name}", 
                    entity.Id, entity.Name);
                return entity;
            }
            catch (Exception ex)
            {
                LoggingHelper.LogErrorWithObject(_logger, ex, "Error in UpdateAsync", "Category", entity);
                return null;
            }
        }

        public async Task<bool> DeleteAsync(Guid id)
        {
            try
            {
                _logger.LogInformation("Attempting to soft delete category with ID: {CategoryId}", id);
                
                // This query is tracked, unlike the reads, so the flag change below is saved. An
                // already inactive category is still found, and the delete again returns true.
                var category = await _context.Categories
                    .Where(c => c.Id == id)
                    .FirstOrDefaultAsync();

                if (category == null)
                {
                    _logger.LogWarning("Cannot delete - Category not found with ID: {CategoryId}", id);
                    return false;
                }

                LoggingHelper.LogInformationWithObject(_logger, "Soft deleting category (setting IsActive = false)", "Category", category);
                
                category.IsActive = false;
                category.UpdatedAt = DateTime.UtcNow;
                _context.Categories.Update(category);
                await _context.SaveChangesAsync();
                
                _logger.LogInformation("Category soft deleted successfully with ID: {CategoryId}", id);
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in DeleteAsync for CategoryId: {CategoryId}", id);
                return false;
            }
        }

        public async Task<IEnumerable<Category>> GetByNameAsync(string name)
        {
            try
            {
                _logger.LogInformation("Retrieving categories by name: {Name}", name);
                
                // Uses exact equality, so whether case is ignored depends on the database
                // collation. Several categories may share a name, so a list is returned.
                var categories = await _context.Categories
                    .AsNoTrackingWithIdentityResolution()
                    .Where(c => c.Name == name)
                    .ToListAsync();

                _logger.LogInformation("Found {Count} categories with name: {Name}", 
                    categories.Count(), name);
                return categories;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByNameAsync for name: {Name}", name);
                return Enumerable.Empty<Category>();
            }
        }

        public async Task<IEnumerable<Category>> GetBySlugAsync(string slug)
        {
            try
            {
                _logger.LogInformation("Retrieving categories by slug: {Slug}", slug);
                
                // Nothing here keeps slugs unique, so any number of matches can come back.
                var categories = await _context.Categories
                    .AsNoTrackingWithIdentityResolution()
                    .Where(c => c.Slug == slug)
                    .ToListAsync();

                _logger.LogInformation("Found {Count} categories with slug: {Slug}", 
                    categories.Count(), slug);
                return categories;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetBySlugAsync for slug: {Slug}", slug);
                return Enumerable.Empty<Category>();
            }
        }

        public async Task<IEnumerable<Category>> GetByParentCategoryIdAsync(Guid? parentCategoryId)
        {
            try
            {
                _logger.LogInformation("Retrieving categories by parent category ID: {ParentCategoryId}", parentCategoryId);
                
                // When the argument is null, Entity Framework translates the comparison to IS
                // NULL. That returns top-level categories, inactive ones included, unlike
                // GetTopLevelCategoriesAsync.
                var categories = await _context.Categories
                    .AsNoTrackingWithIdentityResolution()
                    .Where(c => c.ParentCategoryId == parentCategoryId)
                    .ToListAsync();

                _logger.LogInformation("Found {Count} categories with parent category ID: {ParentCategoryId}", 
                    categories.Count(), parentCategoryId);
                return categories;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByParentCategoryIdAsync for ParentCategoryId: {ParentCategoryId}", parentCategoryId);
                return Enumerable.Empty<Category>();
            }
        }

        public async Task<IEnumerable<Category>> GetActiveCategoriesAsync()
        {
            try
            {
                _logger.LogInformation("Retrieving active categories");
                
                // Orders by DisplayOrder ascending; categories with equal values have no defined
                // order among themselves.
                var categories = await _context.Categories
                    .AsNoTrackingWithIdentityResolution()
                    .Where(c => c.IsActive == true)
                    .OrderBy(c => c.DisplayOrder)
                    .ToListAsync();

                _logger.LogInformation("Retrieved {Count} active categories", categories.Count());
                return categories;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetActiveCategoriesAsync");
                return Enumerable.Empty<Category>();
            }
        }

        public async Task<IEnumerable<Category>> GetTopLevelCategoriesAsync()
        {
            try
            {
                _logger.LogInformation("Retrieving top-level categories");
                
                // A category counts as top level when ParentCategoryId is null. Inactive roots are
                // excluded here, while GetByParentCategoryIdAsync(null) returns them.
                var categories = await _context.Categories
                    .AsNoTrackingWithIdentityResolution()
                    .Where(c => c.ParentCategoryId == null && c.IsActive == true)
                    .OrderBy(c => c.DisplayOrder)
                    .ToListAsync();

                _logger.LogInformation("Retrieved {Count} top-level categories", categories.Count());
                return categories;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetTopLevelCategoriesAsync");
                return Enumerable.Empty<Category>();
            }
        }
    }
}
