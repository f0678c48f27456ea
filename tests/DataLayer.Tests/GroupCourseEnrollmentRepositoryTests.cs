/*
 * Tests the rows that link student groups to courses. The first case adds a link with no id or
 * time and expects both to be filled in, finds it by group and course, and expects delete to
 * remove it so a read by id gives null. The second supplies its own id and time, which must be
 * kept, and adds an inactive link to a second course. The plain group and course lookups return
 * that link, but the active lookups and the full list leave it out.
 */
using DataLayer.Services;
using Models;

namespace DataLayer.Tests;

public class GroupCourseEnrollmentRepositoryTests : TestDb
{
    private GroupCourseEnrollmentRepository Links => new(Context, Log<GroupCourseEnrollmentRepository>());

    [Fact]
    public async Task Links_a_group_to_a_course_and_removes_the_link_on_delete()
    {
        var group = await AddGroupAsync(await AddUserAsync());
        var course = await AddCourseAsync();
        var link = await Links.AddAsync(new GroupCourseEnrollment { StudentGroupId = group.Id, CourseId = course.Id });

        Assert.NotEqual(Guid.Empty, link.Id);
        // Allows one minute of slack before now, with the upper bound taken after AddAsync has
        // returned.
        Assert.InRange(link.EnrolledAt, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
        Assert.Equal(link.Id, (await Links.GetByGroupAndCourseAsync(group.Id, course.Id))!.Id);
        Assert.Null(await Links.GetByGroupAndCourseAsync(group.Id, Guid.NewGuid()));

        Assert.True(await Links.DeleteAsync(link.Id));
        Assert.Null(await Links.GetByIdAsync(link.Id));
    }

    [Fact]
    public async Task Keeps_the_callers_id_and_time_and_leaves_inactive_links_out_of_the_active_lists()
    {
        var group = await AddGroupAsync(await AddUserAsync());
        var course = await AddCourseAsync();
        var otherCourse = await AddCourseAsync();
        var id = Guid.NewGuid();
        var enrolledAt = Second(5);
        await Links.AddAsync(new GroupCourseEnrollment { Id = id, StudentGroupId = group.Id, CourseId = course.Id, EnrolledAt = enrolledAt });
        var inactive = await Links.AddAsync(new GroupCourseEnrollment { StudentGroupId = group.Id, CourseId = otherCourse.Id, IsActive = false });

        var kept = await Links.GetByIdAsync(id);
        Assert.Equal(enrolledAt, kept.EnrolledAt);
        Assert.Equal(2, (await Links.GetByGroupIdAsync(group.Id)).Count());
        Assert.Equal(id, Assert.Single(await Links.GetActiveByGroupIdAsync(group.Id)).Id);
        Assert.Single(await Links.GetByCourseIdAsync(otherCourse.Id));
        Assert.Empty(await Links.GetActiveByCourseIdAsync(otherCourse.Id));
        Assert.DoesNotContain(await Links.GetAllAsync(), l => l.Id == inactive.Id);
    }
}
