/*
 * Tests the notification repository through a helper that creates an Info notification for a
 * client's user with a given title. The first case checks newest-first reading with a limit,
 * marking one and then all notifications read, and the unread counts. The second checks that a
 * deleted notification counts as missing and cannot be marked read, and that a bulk insert with
 * one bad row saves none of the batch.
 */
using DataLayer.Services;
using Models;

namespace DataLayer.Tests;

public class NotificationRepositoryTests : TestDb
{
    private NotificationRepository Notifications => new(Context, Log<NotificationRepository>());

    /// <summary>
    /// Passes null for every argument after the user id except type, title and message.
    /// </summary>
    private Task<Notification?> CreateAsync(ClientInformation client, User user, string title) =>
        Notifications.CreateNotificationAsync(client.Id, user.Id, null, "Info", title, "Hello", null, null, null, null, null);

    [Fact]
    public async Task Creates_reads_newest_first_and_marks_a_users_notifications_read()
    {
        var client = await AddClientAsync();
        var user = await AddUserAsync(clientId: client.Id);
        var first = await CreateAsync(client, user, "first");
        var second = await CreateAsync(client, user, "second");
        var third = await CreateAsync(client, user, "third");

        Assert.Equal(client.Id, (await Notifications.GetByIdAsync(first!.Id))!.ClientInformationId);
        // With three notifications made in order, take: 2 must return the last two, newest first:
        // third, then second.
        Assert.Equal([third!.Id, second!.Id], (await Notifications.GetByUserIdAsync(user.Id, take: 2)).Select(n => n.Id));
        Assert.True(await Notifications.MarkAsReadAsync(first.Id));
        Assert.Equal(2, (await Notifications.GetUnreadByUserIdAsync(user.Id)).Count());
        Assert.Equal(2, await Notifications.GetUnreadCountAsync(user.Id));

        // The first was already read, so MarkAllAsReadAsync must report the two it changed, not
        // three.
        Assert.Equal(2, await Notifications.MarkAllAsReadAsync(user.Id));
        Assert.Equal(0, await Notifications.GetUnreadCountAsync(user.Id));
        Assert.NotNull((await Notifications.GetByIdAsync(third.Id))!.ReadAt);
    }

    [Fact]
    public async Task Treats_a_deactivated_notification_as_absent_and_saves_a_bulk_batch_whole_or_not_at_all()
    {
        var client = await AddClientAsync();
        var user = await AddUserAsync(clientId: client.Id);
        var removed = await CreateAsync(client, user, "removed");
        Assert.True(await Notifications.DeleteAsync(removed!.Id));
        Assert.Null(await Notifications.GetByIdAsync(removed.Id));
        Assert.False(await Notifications.MarkAsReadAsync(removed.Id));
        Assert.Equal(0, await Notifications.GetUnreadCountAsync(user.Id));

        Notification For(Guid clientId) => new()
        {
            ClientInformationId = clientId, UserId = user.Id, Type = "Info", Title = "bulk", Message = "Hi", Priority = "Normal"
        };
        // The second row names a client id that no client has; a count of 0 and an unread count
        // still at 0 mean neither row was saved. The batch runs on its own context, so what the
        // failed save leaves tracked stays out of the shared one.
        var failing = new NotificationRepository(NewContext(), Log<NotificationRepository>());
        Assert.Equal(0, await failing.CreateBulkNotificationsAsync([For(client.Id), For(Guid.NewGuid())]));
        Assert.Equal(0, await Notifications.GetUnreadCountAsync(user.Id));
        Assert.Equal(2, await Notifications.CreateBulkNotificationsAsync([For(client.Id), For(client.Id)]));
        Assert.Equal(2, await Notifications.GetUnreadCountAsync(user.Id));
    }
}
