/*
 * Tests the client repository, whose adds and deletes only stage changes for the caller's save
 * while updates save at once. It also covers code and domain lookups, clash checks, subscription
 * windows and the parent-child tree. Fresh contexts from NewContext read what is stored rather
 * than what a context tracks.
 */
using DataLayer.Services;
using Microsoft.EntityFrameworkCore;
using Models;

namespace DataLayer.Tests;

public class ClientInformationRepositoryTests : TestDb
{
    /// <summary>
    /// Takes the context as an argument so each step can use the shared Context or a fresh one.
    /// </summary>
    private static ClientInformationRepository Clients(OnlineEducationContext context) =>
        new(context, Log<ClientInformationRepository>());

    [Fact]
    public async Task Stages_adds_and_deletes_for_the_caller_to_save_and_saves_updates_at_once()
    {
        var client = new ClientInformation { Name = Unique("client"), ClientInformationCode = Unique("code"), Domain = Unique("d") };
        await Clients(Context).AddAsync(client);
        // A fresh context cannot see the added client until Context.SaveChangesAsync runs.
        Assert.Null(await Clients(NewContext()).GetByIdAsync(client.Id));
        await Context.SaveChangesAsync();
        Assert.Equal(client.Id, (await Clients(NewContext()).GetByCodeAsync(client.ClientInformationCode))!.Id);
        Assert.Equal(client.Id, (await Clients(NewContext()).GetByDomainAsync(client.Domain!))!.Id);

        await using var request = NewContext();
        var stored = (await Clients(request).GetByIdAsync(client.Id))!;
        var before = stored.UpdatedAt;
        stored.Name = Unique("renamed");
        // UpdateAsync saves on its own: a fresh context sees the new name and an UpdatedAt later
        // than before, with no SaveChangesAsync call.
        await Clients(request).UpdateAsync(stored);
        var updated = (await Clients(NewContext()).GetByIdAsync(client.Id))!;
        Assert.Equal(stored.Name, updated.Name);
        Assert.True(updated.UpdatedAt > before);

        await using var deleting = NewContext();
        // The staged delete stays invisible to fresh contexts until deleting.SaveChangesAsync
        // runs; after that, the id lookup returns null.
        await Clients(deleting).DeleteAsync(client.Id);
        Assert.NotNull(await Clients(NewContext()).GetByIdAsync(client.Id));
        await deleting.SaveChangesAsync();
        Assert.Null(await Clients(NewContext()).GetByIdAsync(client.Id));
    }

    [Fact]
    public async Task Reports_code_and_domain_clashes_except_with_the_excluded_client()
    {
        var client = await AddClientAsync();
        var clients = Clients(Context);

        Assert.True(await clients.ClientInformationCodeExistsAsync(client.ClientInformationCode));
        // Passing the client's own id as the exclusion makes the check ignore that client, while
        // any other id, here a random one, still reports the clash.
        Assert.False(await clients.ClientInformationCodeExistsAsync(client.ClientInformationCode, client.Id));
        Assert.True(await clients.ClientInformationCodeExistsAsync(client.ClientInformationCode, Guid.NewGuid()));
        Assert.True(await clients.DomainExistsAsync(client.Domain!));
        Assert.False(await clients.DomainExistsAsync(client.Domain!, client.Id));
        Assert.False(await clients.DomainExistsAsync(Unique("free")));
    }

    [Fact]
    public async Task Finds_active_subscriptions_ending_within_the_window_and_every_expired_one()
    {
        var now = DateTime.UtcNow;
        var soon = await AddClientAsync(endDate: now.AddDays(10));
        var past = await AddClientAsync(endDate: now.AddDays(-1));
        var later = await AddClientAsync(endDate: now.AddDays(31));
        var inactiveSoon = await AddClientAsync(endDate: now.AddDays(10), active: false);
        var inactivePast = await AddClientAsync(endDate: now.AddDays(-2), active: false);

        // With a 30-day window, the client ending in 10 days is found. The one ending in 31 days,
        // the one already ended and the inactive one are not.
        var expiring = (await Clients(Context).GetExpiringSubscriptionsAsync(30)).Select(c => c.Id).ToList();
        Assert.Contains(soon.Id, expiring);
        Assert.DoesNotContain(past.Id, expiring);
        Assert.DoesNotContain(later.Id, expiring);
        Assert.DoesNotContain(inactiveSoon.Id, expiring);

        // The expired list keeps an inactive client, so unlike the expiring list it does not
        // filter on IsActive.
        var expired = (await Clients(Context).GetExpiredClientInformationsAsync()).Select(c => c.Id).ToList();
        Assert.Contains(past.Id, expired);
        Assert.Contains(inactivePast.Id, expired);
        Assert.DoesNotContain(soon.Id, expired);
    }

    [Fact]
    public async Task Keeps_a_tree_of_clients_whose_parents_cannot_be_deleted_while_they_have_children()
    {
        var root = await AddClientAsync();
        var child = await AddClientAsync(root.Id);
        var clients = Clients(NewContext());

        var roots = (await clients.GetRootClientsAsync()).Select(c => c.Id).ToList();
        Assert.Contains(root.Id, roots);
        Assert.DoesNotContain(child.Id, roots);
        Assert.Equal(child.Id, Assert.Single(await clients.GetChildrenAsync(root.Id)).Id);
        Assert.Equal(child.Id, Assert.Single((await clients.GetWithChildrenAsync(root.Id))!.Children).Id);

        await using var request = NewContext();
        await Clients(request).DeleteAsync(root.Id);
        // Saving the staged delete of a root that still has a child fails with DbUpdateException.
        await Assert.ThrowsAsync<DbUpdateException>(() => request.SaveChangesAsync());
    }

    [Fact]
    public async Task Rethrows_a_failed_save()
    {
        var unknown = new ClientInformation { Id = Guid.NewGuid(), Name = "ghost", ClientInformationCode = "ghost" };
        // The id matches no stored row, so the update changes nothing; EF reports that as a
        // DbUpdateConcurrencyException, which UpdateAsync rethrows.
        await Assert.ThrowsAsync<DbUpdateConcurrencyException>(() => Clients(Context).UpdateAsync(unknown));
    }
}
