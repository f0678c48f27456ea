/*
 * Adds an enrollment, updates its progress and completion, and checks that each finder returns it.
 * After delete it must be gone from the full list, while reads by id and by course still find it,
 * marked inactive.
 */
using DataLayer.Services;

namespace DataLayer.Tests;

public class EnrollmentRepositoryTests : TestDb
{
    [Fact]
    public async Task Adds_reads_updates_finds_and_leaves_a_deleted_enrollment_out_of_the_list_only()
    {
        // The repository shares the test's context with the Add helpers, so the enrollment they
        // add is already tracked there.
        var enrollments = new EnrollmentRepository(Context, Log<EnrollmentRepository>());
        var course = await AddCourseAsync();
        var student = await AddUserAsync();
        var enrollment = await AddEnrollmentAsync(course, student);
        enrollment.ProgressPercent = 50;
        enrollment.IsCompleted = true;
        await enrollments.UpdateAsync(enrollment);

        Assert.Equal(50.00m, (await enrollments.GetByIdAsync(enrollment.Id)).ProgressPercent);
        Assert.Equal(enrollment.Id, Assert.Single(await enrollments.GetByCourseIdAsync(course.Id)).Id);
        Assert.Equal(enrollment.Id, Assert.Single(await enrollments.GetByStudentIdAsync(student.Id)).Id);
        Assert.Contains(await enrollments.GetByEnrolledAtAsync(enrollment.EnrolledAt), e => e.Id == enrollment.Id);
        Assert.Contains(await enrollments.GetByProgressPercentAsync(50), e => e.Id == enrollment.Id);
        Assert.Contains(await enrollments.GetByIsCompletedAsync(true), e => e.Id == enrollment.Id);
        Assert.Contains(await enrollments.GetAllAsync(), e => e.Id == enrollment.Id);

        Assert.True(await enrollments.DeleteAsync(enrollment.Id));
        Assert.DoesNotContain(await enrollments.GetAllAsync(), e => e.Id == enrollment.Id);
        Assert.False((await enrollments.GetByIdAsync(enrollment.Id)).IsActive);
        // The course lookup still returns the deleted enrollment, so only the full list leaves
        // inactive rows out.
        Assert.Single(await enrollments.GetByCourseIdAsync(course.Id));
    }
}
