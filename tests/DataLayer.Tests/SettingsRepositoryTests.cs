/*
 * Tests settings: the active settings are the most recently updated active row, and null comes
 * back once no row is active. A second case checks substring lookups by platform and institution
 * name, and that delete removes the row outright and a second delete returns false.
 */
using DataLayer.Services;
using Models;

namespace DataLayer.Tests;

public class SettingsRepositoryTests : TestDb
{
    private SettingsRepository Settings => new(Context, Log<SettingsRepository>());

    [Fact]
    public async Task Returns_the_most_recently_updated_active_row_or_null_when_none_is_active()
    {
        // Existing rows are deleted first, each through its own context, so that only the rows
        // added here compete for the active settings.
        foreach (var row in await Settings.GetAllAsync())
            await new SettingsRepository(NewContext(), Log<SettingsRepository>()).DeleteAsync(row.Id);
        var first = await Settings.AddAsync(new Models.Settings { PlatformName = "First" });
        var second = await Settings.AddAsync(new Models.Settings { PlatformName = "Second" });
        await Settings.AddAsync(new Models.Settings { PlatformName = "Off", IsActive = false });
        Assert.Equal(second.Id, (await Settings.GetActiveSettingsAsync())!.Id);

        // Updating the first row unchanged must make it the most recent, so it now wins over the
        // second.
        await Settings.UpdateAsync(first);
        Assert.Equal(first.Id, (await Settings.GetActiveSettingsAsync())!.Id);

        first.IsActive = second.IsActive = false;
        await Settings.UpdateAsync(first);
        await Settings.UpdateAsync(second);
        Assert.Null(await Settings.GetActiveSettingsAsync());
    }

    [Fact]
    public async Task Matches_names_by_substring_and_deletes_the_row()
    {
        var tag = Guid.NewGuid().ToString("N");
        var row = await Settings.AddAsync(new Models.Settings
        {
            PlatformName = $"E-Learning {tag} Hub", InstitutionName = $"Institute {tag} of Data"
        });

        Assert.Equal(row.Id, Assert.Single(await Settings.GetByPlatformNameAsync($"Learning {tag}")).Id);
        Assert.Equal(row.Id, Assert.Single(await Settings.GetByInstitutionNameAsync($"{tag} of")).Id);

        Assert.True(await Settings.DeleteAsync(row.Id));
        Assert.Null(await Settings.GetByIdAsync(row.Id));
        Assert.False(await Settings.DeleteAsync(row.Id));
    }
}
