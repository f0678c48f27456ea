/*
 * Tests the enqueuer that turns enrollment, course, module, material, test and attempt events into
 * WhatsApp notification rows for the right recipients. Enqueuer wraps Context together with a
 * notification repository built on that same context. Each enqueue call runs twice, and the checks
 * expect one row per user and related entity, so a repeat adds nothing. QueuedAsync reads rows
 * untracked, filtered by RelatedEntityId, so the assertions see what was stored rather than
 * tracked instances.
 */
using DataLayer.Services;
using Microsoft.EntityFrameworkCore;
using Models;

namespace DataLayer.Tests;

public class WhatsAppNotificationEnqueuerTests : TestDb
{
    private WhatsAppNotificationEnqueuer Enqueuer =>
        new(Context, new WhatsAppNotificationRepository(Context, Log<WhatsAppNotificationRepository>()));

    private Task<List<WhatsAppNotification>> QueuedAsync(Guid relatedEntityId) =>
        Context.WhatsAppNotifications.AsNoTracking().Where(n => n.RelatedEntityId == relatedEntityId).ToListAsync();

    [Fact]
    public async Task Queues_an_approved_enrollment_and_a_test_result_for_the_student_once()
    {
        var course = await AddCourseAsync();
        var test = await AddTestAsync(await AddModuleAsync(course));
        var enrollment = await AddEnrollmentAsync(course, await AddUserAsync("+4400002"));
        await Enqueuer.EnqueueEnrollmentApprovedAsync(enrollment);
        await Enqueuer.EnqueueEnrollmentApprovedAsync(enrollment);

        var approved = Assert.Single(await QueuedAsync(enrollment.Id));
        Assert.Equal(enrollment.StudentId, approved.UserId);
        Assert.Contains(course.Title, approved.Message);
        // An enrollment whose student does not exist makes the enqueuer throw
        // InvalidOperationException, rather than skip the notice or queue it.
        await Assert.ThrowsAsync<InvalidOperationException>(() => Enqueuer.EnqueueEnrollmentApprovedAsync(
            new Enrollment { Id = Guid.NewGuid(), CourseId = course.Id, StudentId = Guid.NewGuid() }));

        var scored = await AddAttemptAsync(test, enrollment, "Completed");
        // Score and MaxScore are set only on the tracked attempt instance. The result message
        // shows them as Score: 8/10, while the unscored attempt's message carries no score text.
        scored.Score = 8;
        scored.MaxScore = 10;
        var unscored = await AddAttemptAsync(test, enrollment, "Completed");
        await Enqueuer.EnqueueTestResultAvailableAsync(scored);
        await Enqueuer.EnqueueTestResultAvailableAsync(scored);
        await Enqueuer.EnqueueTestResultAvailableAsync(unscored);

        var result = Assert.Single(await QueuedAsync(scored.Id));
        Assert.Contains("Score: 8/10", result.Message);
        Assert.Contains(course.Title, result.Message);
        Assert.DoesNotContain("Score:", Assert.Single(await QueuedAsync(unscored.Id)).Message);
    }

    [Fact]
    public async Task Queues_a_new_course_for_the_active_users_of_its_client_who_have_a_phone()
    {
        var clientId = Guid.NewGuid();
        var reachable = await AddUserAsync("+4400003", clientId);
        // Of the four users, only reachable qualifies: one has no phone, one is deactivated below,
        // and one belongs to a different client.
        await AddUserAsync(null, clientId);
        var inactive = await AddUserAsync("+4400004", clientId);
        await new UserRepository(Context, Log<UserRepository>()).DeleteAsync(inactive.Id);
        await AddUserAsync("+4400005", Guid.NewGuid());
        var course = await AddCourseAsync(clientId);

        await Enqueuer.EnqueueNewCourseAsync(course);
        await Enqueuer.EnqueueNewCourseAsync(course);

        var notice = Assert.Single(await QueuedAsync(course.Id));
        Assert.Equal(reachable.Id, notice.UserId);
        Assert.Contains(course.Title, notice.Message);
    }

    [Fact]
    public async Task Queues_one_notice_per_actively_enrolled_student_for_a_new_module_material_and_test()
    {
        var course = await AddCourseAsync();
        var student = await AddUserAsync();
        await AddEnrollmentAsync(course, student);
        // The student enrolled twice still gets one notice per item. The Pending enrollment and
        // the deleted enrollment get none.
        await AddEnrollmentAsync(course, student);
        await AddEnrollmentAsync(course, await AddUserAsync(), "Pending");
        var deactivated = await AddEnrollmentAsync(course, await AddUserAsync());
        await new EnrollmentRepository(Context, Log<EnrollmentRepository>()).DeleteAsync(deactivated.Id);

        var module = await AddModuleAsync(course);
        // AddAsync returns a nullable result, so the material is asserted non-null with !.
        var material = (await new StudyMaterialRepository(Context, Log<StudyMaterialRepository>())
            .AddAsync(new StudyMaterial { ModuleId = module.Id, Title = Unique("material"), MaterialType = "Video" }))!;
        var test = await AddTestAsync(module);
        // Each of the three enqueue calls runs twice; Single below shows the repeats add no
        // duplicates.
        for (var call = 0; call < 2; call++)
        {
            await Enqueuer.EnqueueNewModuleAsync(module);
            await Enqueuer.EnqueueNewStudyMaterialAsync(material);
            await Enqueuer.EnqueueNewTestAsync(test);
        }

        foreach (var id in new[] { module.Id, material.Id, test.Id })
        {
            var notice = Assert.Single(await QueuedAsync(id));
            Assert.Equal(student.Id, notice.UserId);
            Assert.Contains(course.Title, notice.Message);
        }
    }
}
