/*
 * Adds a video with a file URL and duration and a text note with neither, then checks each finder,
 * that the null finders match the note, and that delete leaves the video readable as inactive but
 * out of the full list, where the note remains.
 */
using DataLayer.Interfaces;
using DataLayer.Services;
using Models;

namespace DataLayer.Tests;

public class StudyMaterialRepositoryTests : TestDb
{
    [Fact]
    public async Task Finds_materials_by_their_fields_and_leaves_a_deleted_one_out_of_the_list()
    {
        // Typed as the interface, so the test calls only what the interface declares.
        IStudyMaterialRepository materials = new StudyMaterialRepository(Context, Log<StudyMaterialRepository>());
        var module = await AddModuleAsync(await AddCourseAsync());
        var video = (await materials.AddAsync(new StudyMaterial
        {
            ModuleId = module.Id, Title = Unique("video"), MaterialType = Unique("Video"),
            FileUrl = $"https://files.example/{Guid.NewGuid()}.mp4", DurationMinutes = Random.Shared.Next(1000, int.MaxValue)
        }))!;
        var note = (await materials.AddAsync(new StudyMaterial { ModuleId = module.Id, Title = Unique("note"), MaterialType = "Text" }))!;

        Assert.Equal(2, (await materials.GetByModuleIdAsync(module.Id)).Count());
        Assert.Single(await materials.GetByTitleAsync(video.Title));
        Assert.Single(await materials.GetByMaterialTypeAsync(video.MaterialType));
        Assert.Single(await materials.GetByFileUrlAsync(video.FileUrl!));
        // Passing null must match materials with no file URL, such as the note.
        Assert.Contains(await materials.GetByFileUrlAsync(null), m => m.Id == note.Id);
        Assert.Single(await materials.GetByDurationMinutesAsync(video.DurationMinutes));
        Assert.Contains(await materials.GetByDurationMinutesAsync(null), m => m.Id == note.Id);

        Assert.True(await materials.DeleteAsync(video.Id));
        Assert.False((await materials.GetByIdAsync(video.Id))!.IsActive);
        var all = await materials.GetAllAsync();
        Assert.DoesNotContain(all, m => m.Id == video.Id);
        Assert.Contains(all, m => m.Id == note.Id);
    }
}
