/*
 * Checks the pages of one content: read in page order, an update saved, and delete removing a page
 * outright.
 */
using DataLayer.Services;

namespace DataLayer.Tests;

public class StudyMaterialPageRepositoryTests : TestDb
{
    [Fact]
    public async Task Pages_come_in_page_order_update_and_delete_outright()
    {
        // Pages are added as 3, 1, 2, so reading them as 1, 2, 3 shows the lookup sorts by page
        // number.
        var content = await AddContentAsync(3, 1, 2);
        var pages = new StudyMaterialPageRepository(NewContext(), Log<StudyMaterialPageRepository>());

        var read = (await pages.GetByContentIdAsync(content.Id)).ToList();
        Assert.Equal([1, 2, 3], read.Select(p => p.PageNumber));
        Assert.Empty(await pages.GetByContentIdAsync(Guid.NewGuid()));

        read[0].PageNumber = 4;
        await pages.UpdateAsync(read[0]);
        // Yet another context reads the page, so the check sees the stored number.
        Assert.Equal(4, (await new StudyMaterialPageRepository(NewContext(), Log<StudyMaterialPageRepository>()).GetByIdAsync(read[0].Id))!.PageNumber);

        Assert.True(await pages.DeleteAsync(read[1].Id));
        Assert.Null(await pages.GetByIdAsync(read[1].Id));
        Assert.Equal(2, (await pages.GetByContentIdAsync(content.Id)).Count());
    }
}
