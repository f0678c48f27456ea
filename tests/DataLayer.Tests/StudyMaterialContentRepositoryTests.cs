/*
 * Adds content with two pages and checks they read back together, that the content is found by its
 * material, and that delete removes the content and its pages.
 */
using DataLayer.Services;
using Microsoft.EntityFrameworkCore;

namespace DataLayer.Tests;

public class StudyMaterialContentRepositoryTests : TestDb
{
    [Fact]
    public async Task Adds_content_with_its_pages_and_deletes_them_together()
    {
        var content = await AddContentAsync(1, 2);
        // A new context makes the reads come from the database, not from entities the helper left
        // tracked.
        var contents = new StudyMaterialContentRepository(NewContext(), Log<StudyMaterialContentRepository>());

        Assert.Equal(2, (await contents.GetByIdAsync(content.Id))!.Pages.Count);
        Assert.Equal(content.Id, (await contents.GetByStudyMaterialIdAsync(content.StudyMaterialId))!.Id);

        Assert.True(await contents.DeleteAsync(content.Id));
        Assert.Null(await contents.GetByIdAsync(content.Id));
        Assert.False(await NewContext().StudyMaterialPages.AnyAsync(p => p.StudyMaterialContentId == content.Id));
    }
}
