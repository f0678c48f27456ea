/*
 * Checks the created schema against the database itself. The table names, read from the
 * information schema, must equal the expected set, and two delete rules are tried through fresh
 * contexts: deleting a user with an enrollment must fail, while deleting a course must take its
 * modules and enrollments with it.
 */
using DataLayer.Services;
using Microsoft.EntityFrameworkCore;
using Models;

namespace DataLayer.Tests;

public class SchemaTests : TestDb
{
    [Fact]
    public async Task Creates_the_model_under_the_context_table_names_with_its_delete_rules()
    {
        // DATABASE() limits the listing to the tests' own database, and the column is named Value
        // as SqlQueryRaw needs for a query of plain strings.
        var tables = await Context.Database
            .SqlQueryRaw<string>("SELECT TABLE_NAME AS Value FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE()")
            .ToListAsync();
        string[] expected =
        [
            "ActivityLogs", "AnalyticsCache", "Answers", "AssessmentAnswers", "CalendarEventItems", "Categories",
            "ClientInformations", "CourseChats", "Courses", "Enrollments", "GroupAnnouncements",
            "GroupCourseEnrollments", "InstructorChatMessages", "Instructors", "Modules", "Notifications",
            "PreAuthTokens", "Questions", "Roles", "Settings", "StudentAnswer", "StudentGroupMembers",
            "StudentGroups", "StudentProgress", "StudyMaterialContents", "StudyMaterialPages", "StudyMaterials",
            "TestAttempts", "Tests", "UserProfiles", "Users", "WhatsAppNotifications"
        ];
        // The names are sorted ordinally, the order the expected list is written in, because the
        // query sets no order.
        Assert.Equal(expected, tables.Order(StringComparer.Ordinal));

        var course = await AddCourseAsync();
        var module = await AddModuleAsync(course);
        var student = await AddUserAsync();
        await AddEnrollmentAsync(course, student);

        // Restrict: a student who still has an enrollment cannot be deleted.
        await using (var request = NewContext())
        {
            request.Users.Remove(await request.Users.SingleAsync(u => u.Id == student.Id));
            await Assert.ThrowsAsync<DbUpdateException>(() => request.SaveChangesAsync());
        }

        // Cascade: deleting a course removes its modules and enrollments.
        await using (var request = NewContext())
        {
            request.Courses.Remove(await request.Courses.SingleAsync(c => c.Id == course.Id));
            await request.SaveChangesAsync();
        }
        // A third fresh context reads the result, so nothing tracked by the deleting context can
        // answer the checks.
        await using var check = NewContext();
        Assert.False(await check.Modules.AnyAsync(m => m.Id == module.Id));
        Assert.False(await check.Enrollments.AnyAsync(e => e.CourseId == course.Id));
    }
}
