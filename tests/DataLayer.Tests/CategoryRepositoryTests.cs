/*
 * Tests the category repository: a parent and a child found by name, slug and parent id, delete as
 * deactivation, and the active and top-level lists sorted by DisplayOrder.
 */
using DataLayer.Services;
using Models;

namespace DataLayer.Tests;

public class CategoryRepositoryTests : TestDb
{
    private CategoryRepository Categories => new(Context, Log<CategoryRepository>());

    /// <summary>
    /// Name and slug pass through Unique so the single-result lookups below match only this row.
    /// </summary>
    private async Task<Category> AddAsync(int order, Guid? parentId = null) =>
        (await Categories.AddAsync(new Category
        {
            Name = Unique("name"), Slug = Unique("slug"), DisplayOrder = order, ParentCategoryId = parentId
        }))!;

    [Fact]
    public async Task Keeps_a_category_tree_found_by_name_slug_and_parent_and_deactivates_on_delete()
    {
        var root = await AddAsync(1);
        var child = await AddAsync(1, root.Id);

        Assert.Equal(root.Id, Assert.Single(await Categories.GetByNameAsync(root.Name)).Id);
        Assert.Equal(root.Id, Assert.Single(await Categories.GetBySlugAsync(root.Slug)).Id);
        Assert.Equal(child.Id, Assert.Single(await Categories.GetByParentCategoryIdAsync(root.Id)).Id);

        // Delete only deactivates the row. The id lookup still returns it with IsActive false and
        // the full list hides it, yet the lookup by a null parent still includes it.
        Assert.True(await Categories.DeleteAsync(root.Id));
        Assert.False((await Categories.GetByIdAsync(root.Id))!.IsActive);
        Assert.DoesNotContain(await Categories.GetAllAsync(), c => c.Id == root.Id);
        Assert.Contains(await Categories.GetByParentCategoryIdAsync(null), c => c.Id == root.Id);
    }

    [Fact]
    public async Task Lists_active_and_top_level_categories_in_display_order()
    {
        // Orders 900 and -900 sit far apart. The asserts only check that each list is sorted and
        // that early comes before late, so other rows in the lists do not upset them.
        var late = await AddAsync(900);
        var early = await AddAsync(-900);
        var inactive = await AddAsync(0);
        await Categories.DeleteAsync(inactive.Id);
        var child = await AddAsync(0, early.Id);

        var topLevel = (await Categories.GetTopLevelCategoriesAsync()).ToList();
        Assert.Equal(topLevel.OrderBy(c => c.DisplayOrder).Select(c => c.Id), topLevel.Select(c => c.Id));
        Assert.True(topLevel.FindIndex(c => c.Id == early.Id) < topLevel.FindIndex(c => c.Id == late.Id));
        // The top-level list leaves out the deactivated category and the child, while the active
        // list keeps the child.
        Assert.DoesNotContain(topLevel, c => c.Id == inactive.Id || c.Id == child.Id);

        var active = (await Categories.GetActiveCategoriesAsync()).ToList();
        Assert.Equal(active.OrderBy(c => c.DisplayOrder).Select(c => c.Id), active.Select(c => c.Id));
        Assert.Contains(active, c => c.Id == child.Id);
        Assert.DoesNotContain(active, c => c.Id == inactive.Id);
    }
}
