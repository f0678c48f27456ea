/*
 * Adds a public group tied to a course, its module and the course's instructor, plus a loose group
 * from the same creator, and checks each finder. Deleting the tied group must set it inactive and
 * archived with an archive time, and take it out of the public and active lists.
 */
using DataLayer.Services;
using Models;

namespace DataLayer.Tests;

public class StudentGroupRepositoryTests : TestDb
{
    [Fact]
    public async Task Finds_groups_by_their_fields_and_archives_a_deleted_group_out_of_the_public_and_active_lists()
    {
        var groups = new StudentGroupRepository(Context, Log<StudentGroupRepository>());
        var creator = await AddUserAsync();
        var course = await AddCourseAsync();
        var module = await AddModuleAsync(course);
        // The group name embeds this tag, and the name lookup is given just the tag, so it has to
        // match a part of the name.
        var tag = Guid.NewGuid().ToString("N");
        var group = await groups.AddAsync(new StudentGroup
        {
            Name = $"Evening {tag} cohort", GroupType = Unique("type"), CreatedBy = creator.Id, CourseId = course.Id,
            ModuleId = module.Id, InstructorId = course.InstructorId, IsPublic = true
        });
        var loose = await AddGroupAsync(creator);

        Assert.Equal(group.Id, Assert.Single(await groups.GetByNameAsync(tag)).Id);
        Assert.Equal(group.Id, Assert.Single(await groups.GetByCourseIdAsync(course.Id)).Id);
        Assert.Equal(group.Id, Assert.Single(await groups.GetByModuleIdAsync(module.Id)).Id);
        // A null module id must find only groups with no module, so the loose group is in and the
        // tied group is out.
        var withoutModule = (await groups.GetByModuleIdAsync(null)).Select(g => g.Id).ToList();
        Assert.Contains(loose.Id, withoutModule);
        Assert.DoesNotContain(group.Id, withoutModule);
        // Both groups have the same creator, hence two.
        Assert.Equal(2, (await groups.GetByCreatedByAsync(creator.Id)).Count());
        Assert.Equal(group.Id, Assert.Single(await groups.GetByInstructorIdAsync(course.InstructorId)).Id);
        Assert.Equal(group.Id, Assert.Single(await groups.GetByGroupTypeAsync(group.GroupType)).Id);
        Assert.Contains(await groups.GetPublicGroupsAsync(), g => g.Id == group.Id);
        Assert.Contains(await groups.GetActiveGroupsAsync(), g => g.Id == group.Id);

        Assert.True(await groups.DeleteAsync(group.Id));
        var archived = await groups.GetByIdAsync(group.Id);
        Assert.False(archived!.IsActive);
        Assert.True(archived.IsArchived);
        Assert.NotNull(archived.ArchivedAt);
        Assert.DoesNotContain(await groups.GetPublicGroupsAsync(), g => g.Id == group.Id);
        Assert.DoesNotContain(await groups.GetActiveGroupsAsync(), g => g.Id == group.Id);
    }
}
