/*
 * Tests the activity log repository against the shared TestDb database. Entries written through
 * AddAsync are read back by id, by user, by entity and by event type, then by a date range and as
 * a capped count of the most recent. Every access to Logs builds a new repository, but all of them
 * wrap the same Context, so each entry one adds is tracked and visible to the next.
 */
using DataLayer.Services;
using Models;

namespace DataLayer.Tests;

public class ActivityLogRepositoryTests : TestDb
{
    private ActivityLogRepository Logs => new(Context, Log<ActivityLogRepository>());

    [Fact]
    public async Task Reads_entries_back_by_user_entity_and_event_type_newest_first()
    {
        var userId = Guid.NewGuid();
        var testId = Guid.NewGuid();
        // Unique keeps this event type apart from rows that other tests leave in the shared
        // database, so the count of 3 below holds.
        var eventType = Unique("TestSubmitted");
        // The newest-first order asserted below is otherType, newer, older, which requires
        // Second(2) to be the earliest of the three timestamps and Second() the latest.
        var older = await Logs.AddAsync(new ActivityLog
        {
            UserId = userId, EventType = eventType, EntityType = "Test", EntityId = testId, CreatedAt = Second(2)
        });
        var newer = await Logs.AddAsync(new ActivityLog
        {
            UserId = userId, EventType = eventType, EntityType = "Test", EntityId = testId, CreatedAt = Second(1)
        });
        var otherType = await Logs.AddAsync(new ActivityLog
        {
            UserId = userId, EventType = eventType, EntityType = "Course", EntityId = testId, CreatedAt = Second()
        });

        Assert.Equal(eventType, (await Logs.GetByIdAsync(older!.Id))!.EventType);
        // All three entries belong to the user and come back newest first, whereas
        // GetByEntityAsync drops the Course entry because it must match EntityType as well as
        // EntityId.
        Assert.Equal([otherType!.Id, newer!.Id, older.Id], (await Logs.GetByUserIdAsync(userId)).Select(l => l.Id));
        Assert.Equal([newer.Id, older.Id], (await Logs.GetByEntityAsync("Test", testId)).Select(l => l.Id));
        Assert.Equal(3, (await Logs.GetByEventTypeAsync(eventType)).Count());
    }

    [Fact]
    public async Task Reports_a_failed_entry_as_null_and_still_saves_the_next_one()
    {
        // The first entry is saved through a separate context so that Logs' Context does not track
        // it. Re-adding the same Id then fails at the database, and AddAsync returns null rather
        // than throwing. The add after it still succeeds, so the failed entity does not block
        // later saves on that context.
        var saved = await new ActivityLogRepository(NewContext(), Log<ActivityLogRepository>())
            .AddAsync(new ActivityLog { EventType = "Retried", CreatedAt = Second() });

        Assert.Null(await Logs.AddAsync(new ActivityLog { Id = saved!.Id, EventType = "Retried", CreatedAt = Second() }));
        Assert.NotNull(await Logs.AddAsync(new ActivityLog { EventType = "Next", CreatedAt = Second() }));
    }

    [Fact]
    public async Task Reads_a_date_range_with_both_bounds_included_and_at_most_the_recent_count()
    {
        var from = new DateTime(2020, 3, 1, 8, 0, 0, DateTimeKind.Utc);
        var to = from.AddHours(2);
        // The four timestamps reach one second past each bound. Only from and to are expected
        // back, newest first, so both bounds are inclusive.
        foreach (var at in new[] { from.AddSeconds(-1), from, to, to.AddSeconds(1) })
            await Logs.AddAsync(new ActivityLog { EventType = "Range", CreatedAt = at });

        Assert.Equal([to, from], (await Logs.GetByDateRangeAsync(from, to)).Select(l => l.CreatedAt));

        // Fifty years ahead puts these rows after anything else in the shared database, so the two
        // most recent rows must be Recent rows.
        var future = DateTime.UtcNow.AddYears(50);
        for (var i = 0; i < 3; i++)
            await Logs.AddAsync(new ActivityLog { EventType = "Recent", CreatedAt = future.AddMinutes(i) });
        var recent = (await Logs.GetRecentAsync(2)).ToList();
        Assert.Equal(2, recent.Count);
        Assert.All(recent, l => Assert.Equal("Recent", l.EventType));
    }
}
