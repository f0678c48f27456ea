/*
 * Adds three members to one group: active, pending, and an inactive one, each a new student with a
 * unique role. The group lookup and the member count take in all three, while the pending and
 * active lookups each return one, and delete must remove the inactive member outright.
 */
using DataLayer.Services;
using Models;

namespace DataLayer.Tests;

public class StudentGroupMemberRepositoryTests : TestDb
{
    [Fact]
    public async Task Finds_members_and_counts_all_of_a_group_and_removes_a_deleted_member()
    {
        var members = new StudentGroupMemberRepository(Context, Log<StudentGroupMemberRepository>());
        var group = await AddGroupAsync(await AddUserAsync());
        // Each call adds a new user as the student, so a lookup by student id finds one member.
        async Task<StudentGroupMember> AddAsync(string status, bool active = true) =>
            (await members.AddAsync(new StudentGroupMember
            {
                StudentGroupId = group.Id, StudentId = (await AddUserAsync()).Id, Status = status,
                Role = Unique("role"), IsActive = active
            }))!;
        var active = await AddAsync("Active");
        var pending = await AddAsync("Pending");
        var inactive = await AddAsync("Active", active: false);

        Assert.Equal(3, (await members.GetByStudentGroupIdAsync(group.Id)).Count());
        Assert.Equal(active.Id, Assert.Single(await members.GetByStudentIdAsync(active.StudentId)).Id);
        Assert.Contains(await members.GetByStatusAsync("Pending"), m => m.Id == pending.Id);
        Assert.Equal(active.Id, Assert.Single(await members.GetByRoleAsync(active.Role)).Id);
        Assert.Equal(pending.Id, (await members.GetByGroupAndStudentAsync(group.Id, pending.StudentId))!.Id);
        // A student id no member has gives null rather than an error.
        Assert.Null(await members.GetByGroupAndStudentAsync(group.Id, Guid.NewGuid()));
        Assert.Equal(pending.Id, Assert.Single(await members.GetPendingMembersAsync(group.Id)).Id);
        Assert.Equal(active.Id, Assert.Single(await members.GetActiveMembersAsync(group.Id)).Id);
        // The count includes the inactive member.
        Assert.Equal(3, await members.GetMemberCountAsync(group.Id));

        Assert.True(await members.DeleteAsync(inactive.Id));
        Assert.Null(await members.GetByIdAsync(inactive.Id));
    }
}
