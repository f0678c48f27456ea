/*
 * Tests the calendar event repository. Adds come back active with a new id, and reads by user,
 * group and creator come in start order. Updates copy only some fields, deletes hide the event,
 * and a student's view joins personal, targeted and group events.
 */
using DataLayer.Services;
using Models;

namespace DataLayer.Tests;

public class CalendarEventRepositoryTests : TestDb
{
    /// <summary>
    /// Builds a new repository over the shared Context on each use.
    /// </summary>
    private CalendarEventRepository Events => new(Context, Log<CalendarEventRepository>());

    /// <summary>
    /// Every event gets a unique title, type Class and a start on the given day of one fixed month,
    /// so the day argument sets the expected order.
    /// </summary>
    private async Task<CalendarEventItem> AddAsync(User creator, int day, StudentGroup? group = null, User? target = null) =>
        (await Events.AddAsync(new CalendarEventItem
        {
            Title = Unique("event"), EventType = "Class", CreatedByUserId = creator.Id, StudentGroupId = group?.Id,
            TargetUserId = target?.Id, StartDate = new DateTime(2030, 1, day)
        }))!;

    [Fact]
    public async Task Adds_active_events_updates_only_the_listed_fields_reads_them_in_start_order_and_hides_deleted_ones()
    {
        var creator = await AddUserAsync();
        var target = await AddUserAsync();
        var group = await AddGroupAsync(creator);
        var id = Guid.NewGuid();
        // The Id and IsActive passed in are not kept: the next two asserts show that AddAsync
        // gives a new id and marks the event active.
        var later = (await Events.AddAsync(new CalendarEventItem
        {
            Id = id, IsActive = false, Title = "Exam", EventType = "Exam", CreatedByUserId = creator.Id,
            TargetUserId = target.Id, StartDate = new DateTime(2030, 1, 20)
        }))!;
        var earlier = await AddAsync(creator, 10, group);

        Assert.NotEqual(id, later.Id);
        Assert.True(later.IsActive);
        // The creator sees both events, day 10 before day 20, including the group one; the target
        // user sees only the event aimed at them.
        Assert.Equal([earlier.Id, later.Id], (await Events.GetByUserIdAsync(creator.Id)).Select(e => e.Id));
        Assert.Equal(later.Id, Assert.Single(await Events.GetByUserIdAsync(target.Id)).Id);
        Assert.Equal(earlier.Id, Assert.Single(await Events.GetByGroupIdAsync(group.Id)).Id);

        var other = await AddUserAsync();
        // The update object leaves StudentGroupId null and names another creator. Title, start and
        // the cleared group are taken, but the creator stays, and it is read back through a fresh
        // context so the stored value is checked.
        var updated = await Events.UpdateAsync(new CalendarEventItem
        {
            Id = earlier.Id, Title = "Moved", EventType = "Class", StartDate = new DateTime(2030, 1, 25),
            CreatedByUserId = other.Id
        });
        Assert.Equal("Moved", updated!.Title);
        Assert.Null(updated.StudentGroupId);
        Assert.Equal(creator.Id, (await new CalendarEventRepository(NewContext(), Log<CalendarEventRepository>()).GetByIdAsync(earlier.Id))!.CreatedByUserId);
        // The creator's order flips because the moved event now starts on day 25, after the other
        // event's day 20.
        Assert.Equal([later.Id, earlier.Id], (await Events.GetEventsCreatedByUserAsync(creator.Id)).Select(e => e.Id));

        // After the delete, the event is gone from the id lookup, the full list, and both the
        // target's and the creator's lists.
        Assert.True(await Events.DeleteAsync(later.Id));
        Assert.Null(await Events.GetByIdAsync(later.Id));
        Assert.DoesNotContain(await Events.GetAllAsync(), e => e.Id == later.Id);
        Assert.Empty(await Events.GetByUserIdAsync(target.Id));
        Assert.Equal(earlier.Id, Assert.Single(await Events.GetEventsCreatedByUserAsync(creator.Id)).Id);
    }

    [Fact]
    public async Task Shows_a_student_their_personal_events_their_groups_events_and_events_aimed_at_them()
    {
        var student = await AddUserAsync();
        var teacher = await AddUserAsync();
        var group = await AddGroupAsync(teacher);
        var personal = await AddAsync(student, 3);
        var forGroup = await AddAsync(teacher, 2, group);
        var aimed = await AddAsync(teacher, 1, target: student);
        var studentsOwnForGroup = await AddAsync(student, 4, await AddGroupAsync(student));

        // Start days 1, 2 and 3 give this order. Only the group ids passed in count: the event the
        // student made for their own group is left out of both calls even though the student
        // created it, and with no ids the group event drops too.
        Assert.Equal([aimed.Id, forGroup.Id, personal.Id],
            (await Events.GetEventsForStudentAsync(student.Id, [group.Id])).Select(e => e.Id));
        var withoutGroups = (await Events.GetEventsForStudentAsync(student.Id, [])).Select(e => e.Id).ToList();
        Assert.Equal([aimed.Id, personal.Id], withoutGroups);
        Assert.DoesNotContain(studentsOwnForGroup.Id, withoutGroups);
    }
}
