/*
 * Adds one module with a unique title and description and checks each finder, then that delete
 * leaves it readable as inactive.
 */
using DataLayer.Services;
using Models;

namespace DataLayer.Tests;

public class ModuleRepositoryTests : TestDb
{
    [Fact]
    public async Task Finds_modules_by_course_title_description_order_and_creation_and_deactivates_on_delete()
    {
        var modules = new ModuleRepository(Context, Log<ModuleRepository>());
        var course = await AddCourseAsync();
        // The sequence order is drawn from 1000 up to int.MaxValue so that it is unlikely to equal
        // another module's, which the single-result order lookup needs.
        var module = (await modules.AddAsync(new Module
        {
            CourseId = course.Id, Title = Unique("module"), Description = Unique("about"),
            SequenceOrder = Random.Shared.Next(1000, int.MaxValue), CreatedAt = Second()
        }))!;

        Assert.Equal(module.Id, Assert.Single(await modules.GetByCourseIdAsync(course.Id)).Id);
        Assert.Single(await modules.GetByTitleAsync(module.Title));
        Assert.Single(await modules.GetByDescriptionAsync(module.Description!));
        Assert.Single(await modules.GetBySequenceOrderAsync(module.SequenceOrder));
        Assert.Contains(await modules.GetByCreatedAtAsync(module.CreatedAt), m => m.Id == module.Id);

        Assert.True(await modules.DeleteAsync(module.Id));
        Assert.False((await modules.GetByIdAsync(module.Id))!.IsActive);
    }
}
