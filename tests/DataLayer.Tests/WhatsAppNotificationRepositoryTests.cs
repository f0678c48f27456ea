/*
 * Tests the WhatsApp notification queue repository. It covers pending selection by due time, order
 * and batch size with the user loaded; retries after failure up to MaxAttempts; counting on bulk
 * insert; and existence checks. For builds a minimal row for a user with a fresh RelatedEntityId.
 * ClearQueueAsync first deletes every pending row, so tests that count pending rows see only their
 * own.
 */
using DataLayer.Services;
using Models;

namespace DataLayer.Tests;

public class WhatsAppNotificationRepositoryTests : TestDb
{
    private WhatsAppNotificationRepository Queue => new(Context, Log<WhatsAppNotificationRepository>());

    private static WhatsAppNotification For(User user, DateTime? scheduledAt = null) => new()
    {
        UserId = user.Id, Type = "NewModule", Title = "New", Message = "Hi", RelatedEntityId = Guid.NewGuid(),
        ScheduledAt = scheduledAt
    };

    private async Task ClearQueueAsync()
    {
        // A cutoff a century ahead and a batch of int.MaxValue make every pending row due; rows
        // deleted this way no longer come back as pending.
        foreach (var pending in await Queue.GetPendingAsync(DateTime.UtcNow.AddYears(100), int.MaxValue))
            await Queue.DeleteAsync(pending.Id);
    }

    [Fact]
    public async Task Returns_due_unsent_rows_oldest_first_up_to_the_batch_with_their_user()
    {
        await ClearQueueAsync();
        var user = await AddUserAsync("+4400001");
        // asOf is midnight UTC tomorrow. The expected result is oldest, due and third, in the
        // order they were added, even though third is scheduled earlier than due. The row at
        // exactly asOf is included, the one a minute later is excluded, and the sent and deleted
        // rows are left out.
        var asOf = DateTime.UtcNow.Date.AddDays(1);
        var oldest = await Queue.AddAsync(For(user));
        var due = await Queue.AddAsync(For(user, asOf));
        var third = await Queue.AddAsync(For(user, asOf.AddHours(-2)));
        await Queue.AddAsync(For(user, asOf.AddMinutes(1)));
        var sent = await Queue.AddAsync(For(user));
        await Queue.MarkAsSentAsync(sent!.Id, "SM1");
        var deleted = await Queue.AddAsync(For(user));
        await Queue.DeleteAsync(deleted!.Id);

        var pending = (await Queue.GetPendingAsync(asOf)).ToList();
        Assert.Equal([oldest!.Id, due!.Id, third!.Id], pending.Select(n => n.Id));
        Assert.All(pending, n => Assert.Equal("+4400001", n.User.PhoneNumber));
        Assert.Equal([oldest.Id, due.Id], (await Queue.GetPendingAsync(asOf, batchSize: 2)).Select(n => n.Id));
        // Marking the row as sent counts as one attempt.
        Assert.Equal(1, (await Queue.GetByIdAsync(sent.Id))!.Attempts);
    }

    [Fact]
    public async Task Retries_a_failed_row_until_its_attempts_reach_the_maximum()
    {
        await ClearQueueAsync();
        var notice = For(await AddUserAsync());
        // With MaxAttempts at 2, the first failure leaves the row pending. The second failure
        // reaches the limit and takes the row off the pending list, keeping the last error.
        notice.MaxAttempts = 2;
        await Queue.AddAsync(notice);

        Assert.True(await Queue.MarkAsFailedAsync(notice.Id, "timeout"));
        Assert.Single(await Queue.GetPendingAsync(DateTime.UtcNow));
        Assert.True(await Queue.MarkAsFailedAsync(notice.Id, "timeout"));
        Assert.Empty(await Queue.GetPendingAsync(DateTime.UtcNow));
        Assert.Equal("timeout", (await Queue.GetByIdAsync(notice.Id))!.Error);
        // Marking an unknown id as sent returns false.
        Assert.False(await Queue.MarkAsSentAsync(Guid.NewGuid(), "SM2"));
    }

    [Fact]
    public async Task Counts_a_bulk_insert_and_ignores_deactivated_rows_when_checking_existence()
    {
        var user = await AddUserAsync();
        var stranger = new User { Id = Guid.NewGuid() };
        // One row points at a user who does not exist, so the bulk insert saves neither row and
        // returns 0; a single add for that user returns null.
        Assert.Equal(0, await Queue.CreateBulkAsync([For(user), For(stranger)]));
        Assert.Null(await Queue.AddAsync(For(stranger)));

        var first = For(user);
        var second = For(user);
        Assert.Equal(2, await Queue.CreateBulkAsync([first, second]));

        // ExistsAsync matches on user, type and related entity together; once the row is deleted,
        // it no longer counts.
        Assert.True(await Queue.ExistsAsync(user.Id, "NewModule", first.RelatedEntityId));
        Assert.False(await Queue.ExistsAsync(user.Id, "NewCourse", first.RelatedEntityId));
        await Queue.DeleteAsync(first.Id);
        Assert.False(await Queue.ExistsAsync(user.Id, "NewModule", first.RelatedEntityId));
    }
}
