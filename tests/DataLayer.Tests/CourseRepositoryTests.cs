/*
 * Runs the course repository against the test database. One course gets a description, a program
 * designer and whole-second creation and update times, and a second course is left without a
 * designer. Each finder must return the first course, and after delete it must be gone from the
 * full list while a read by id still gives it as inactive.
 */
using DataLayer.Services;
using Models;

namespace DataLayer.Tests;

public class CourseRepositoryTests : TestDb
{
    /// <summary>
    /// Each access builds a new repository over the test's one shared context.
    /// </summary>
    private CourseRepository Courses => new(Context, Log<CourseRepository>());

    [Fact]
    public async Task Adds_reads_updates_finds_and_hides_a_deleted_course_from_the_list_only()
    {
        var designer = await AddUserAsync();
        var course = await AddCourseAsync();
        course.Description = Unique("about");
        course.ProgramDesignerId = designer.Id;
        course.CreatedAt = Second(3);
        course.UpdatedAt = Second(2);
        await Courses.UpdateAsync(course);
        var withoutDesigner = await AddCourseAsync();

        Assert.Equal(course.Description, (await Courses.GetByIdAsync(course.Id))!.Description);
        Assert.Single((await Courses.GetByTitleAsync(course.Title))!);
        Assert.Single((await Courses.GetByDescriptionAsync(course.Description))!);
        Assert.Single((await Courses.GetByInstructorIdAsync(course.InstructorId))!);
        Assert.Single((await Courses.GetByProgramDesignerIdAsync(designer.Id))!);
        // A null designer id must match only courses that have no designer, so the updated course
        // must be absent.
        var noDesigner = (await Courses.GetByProgramDesignerIdAsync(null))!.Select(c => c.Id).ToList();
        Assert.Contains(withoutDesigner.Id, noDesigner);
        Assert.DoesNotContain(course.Id, noDesigner);
        Assert.Contains((await Courses.GetByCreatedAtAsync(course.CreatedAt))!, c => c.Id == course.Id);
        Assert.Contains((await Courses.GetByUpdatedAtAsync(course.UpdatedAt))!, c => c.Id == course.Id);
        Assert.Contains((await Courses.GetByUpdatedAtAsync(null))!, c => c.Id == withoutDesigner.Id);
        Assert.Contains((await Courses.GetAllAsync())!, c => c.Id == course.Id);

        Assert.True(await Courses.DeleteAsync(course.Id));
        Assert.DoesNotContain((await Courses.GetAllAsync())!, c => c.Id == course.Id);
        var deleted = await Courses.GetByIdAsync(course.Id);
        Assert.False(deleted!.IsActive);
        // The lookup uses UpdatedAt as read back after the delete, not the value set before it.
        Assert.Contains((await Courses.GetByUpdatedAtAsync(deleted.UpdatedAt))!, c => c.Id == course.Id);
    }
}
