/*
 * Builds queued WhatsApp notification rows for six events: enrollment approval, new course, test
 * result, new module, new study material and new test. It reads course, module, test, user and
 * enrollment data from the context and hands the finished rows to the repository. Single-recipient
 * events go through AddAsync, where null means failure. Broadcast events gather one row per
 * recipient not yet notified and insert them in one CreateBulkAsync call, where 0 means failure.
 * Each row's UserId, Type string and RelatedEntityId form the key that ExistsAsync checks. Titles
 * in the message text are wrapped in * and _ markers.
 */
using Microsoft.EntityFrameworkCore;

namespace DataLayer.Services;

/// <summary>
/// Turns domain events into queued notification rows. Every method checks the repository first so
/// that a repeated call for the same user, type and related id adds nothing. When the repository
/// fails to queue the notices, it throws InvalidOperationException, so the caller can call again.
/// </summary>
public sealed class WhatsAppNotificationEnqueuer
{
    /// <summary>
    /// Used only for reads of courses, users, modules, tests and enrollments; every write goes
    /// through _repository.
    /// </summary>
    private readonly OnlineEducationContext _context;
    private readonly Interfaces.IWhatsAppNotificationRepository _repository;

    public WhatsAppNotificationEnqueuer(
        OnlineEducationContext context,
        Interfaces.IWhatsAppNotificationRepository repository)
    {
        _context = context;
        _repository = repository;
    }

    public async Task EnqueueEnrollmentApprovedAsync(Models.Enrollment enrollment)
    {
        // The course title and the course's ClientInformationId are read in two separate queries;
        // a missing course gives the fallback text "a course".
        var courseName = await _context.Courses
            .Where(c => c.Id == enrollment.CourseId)
            .Select(c => c.Title)
            .FirstOrDefaultAsync() ?? "a course";

        // If the course row is missing, FirstOrDefaultAsync yields the default for this column's
        // type, and that default is stored on the notice.
        var clientId = await _context.Courses
            .Where(c => c.Id == enrollment.CourseId)
            .Select(c => c.ClientInformationId)
            .FirstOrDefaultAsync();

        // The key is the student, "EnrollmentApproved" and the enrollment id, so approving the
        // same enrollment twice queues one notice, while another enrollment of the same student
        // queues a second. Only active rows count, so a soft-deleted notice does not block a new
        // one.
        if (await _repository.ExistsAsync(enrollment.StudentId, "EnrollmentApproved", enrollment.Id))
            return;

        var queued = await _repository.AddAsync(new Models.WhatsAppNotification
        {
            ClientInformationId = clientId,
            UserId = enrollment.StudentId,
            Type = "EnrollmentApproved",
            Title = $"Enrollment Approved: {courseName}",
            Message = $"✅ Great news! Your enrollment in *{courseName}* has been approved. You can now start learning!",
            RelatedEntityType = "Enrollment",
            RelatedEntityId = enrollment.Id,
            CourseId = enrollment.CourseId,
            CourseName = courseName
        });
        // AddAsync reports a failed save by returning null rather than throwing, so the null check
        // is the only failure signal here.
        if (queued == null)
            throw new InvalidOperationException("The EnrollmentApproved notice could not be queued.");
    }

    /// <summary>
    /// Recipients are every active user of the course's client who has a phone number, not only
    /// students enrolled in it.
    /// </summary>
    public async Task EnqueueNewCourseAsync(Models.Course course)
    {
        // A null PhoneNumber excludes the user, but an empty string still passes this filter.
        var activeUserIds = await _context.Users
            .Where(u => u.IsActive && u.ClientInformationId == course.ClientInformationId && u.PhoneNumber != null)
            .Select(u => u.Id)
            .ToListAsync();

        var notifications = new List<Models.WhatsAppNotification>();
        // Each user costs one ExistsAsync query before the single insert, so 500 users mean 500
        // lookups.
        foreach (var userId in activeUserIds)
        {
            if (await _repository.ExistsAsync(userId, "NewCourse", course.Id))
                continue;

            // The ShortDescription line is added only when it has non-whitespace text; a blank
            // description gives the title line followed directly by "Enroll now to get started!".
            notifications.Add(new Models.WhatsAppNotification
            {
                ClientInformationId = course.ClientInformationId,
                UserId = userId,
                Type = "NewCourse",
                Title = $"New Course: {course.Title}",
                Message = $"🎓 A new course is now available: *{course.Title}*" +
                          (string.IsNullOrWhiteSpace(course.ShortDescription) ? "" : $"\n{course.ShortDescription}") +
                          "\nEnroll now to get started!",
                RelatedEntityType = "Course",
                RelatedEntityId = course.Id,
                CourseId = course.Id,
                CourseName = course.Title
            });
        }

        // When no user qualifies or all were already notified, the list is empty, CreateBulkAsync
        // is skipped and nothing is thrown; 0 from a non-empty list means the save failed.
        if (notifications.Count > 0 && await _repository.CreateBulkAsync(notifications) == 0)
            throw new InvalidOperationException("The NewCourse notices could not be queued.");
    }

    public async Task EnqueueTestResultAvailableAsync(Models.TestAttempt attempt)
    {
        // The module is loaded with the test because it supplies the client id and the course id
        // for the notice.
        var test = await _context.Tests
            .Include(t => t.Module)
            .FirstOrDefaultAsync(t => t.Id == attempt.TestId);

        // A missing test or module ends the call quietly, with nothing queued and no exception.
        if (test?.Module is null)
            return;

        var courseName = await _context.Courses
            .Where(c => c.Id == test.Module.CourseId)
            .Select(c => c.Title)
            .FirstOrDefaultAsync() ?? "your course";

        // Keyed by the attempt id, so each attempt at the same test gets its own notice.
        if (await _repository.ExistsAsync(attempt.StudentId, "TestResultAvailable", attempt.Id))
            return;

        // The score line appears only when Score has a value; for example, Score 8 and MaxScore 10
        // give "Score: 8/10".
        var queued = await _repository.AddAsync(new Models.WhatsAppNotification
        {
            ClientInformationId = test.Module.ClientInformationId,
            UserId = attempt.StudentId,
            Type = "TestResultAvailable",
            Title = $"Results: {test.Title}",
            Message = $"📊 Your results for *{test.Title}* in _{courseName}_ are now available." +
                      (attempt.Score.HasValue ? $"\nScore: {attempt.Score}/{attempt.MaxScore}" : "") +
                      "\nCheck your dashboard for details!",
            RelatedEntityType = "TestAttempt",
            RelatedEntityId = attempt.Id,
            CourseId = test.Module.CourseId,
            CourseName = courseName
        });
        if (queued == null)
            throw new InvalidOperationException("The TestResultAvailable notice could not be queued.");
    }

    public async Task EnqueueNewModuleAsync(Models.Module module)
    {
        // The fallback text here is "your course", unlike "a course" in the enrollment notice.
        var courseName = await _context.Courses
            .Where(c => c.Id == module.CourseId)
            .Select(c => c.Title)
            .FirstOrDefaultAsync() ?? "your course";

        // Notify enrolled students
        var studentIds = await _context.Enrollments
            .Where(e => e.CourseId == module.CourseId && e.IsActive && e.Status == "Active")
            .Select(e => e.StudentId)
            .Distinct()
            .ToListAsync();

        // The student list is distinct, so a student with several matching enrollments gets one
        // row; an enrollment counts only if IsActive is true and Status is exactly "Active".
        var notifications = new List<Models.WhatsAppNotification>();
        foreach (var userId in studentIds)
        {
            if (await _repository.ExistsAsync(userId, "NewModule", module.Id))
                continue;

            notifications.Add(new Models.WhatsAppNotification
            {
                ClientInformationId = module.ClientInformationId,
                UserId = userId,
                Type = "NewModule",
                Title = $"New Module: {module.Title}",
                Message = $"📚 A new module has been added to *{courseName}*: _{module.Title}_" +
                          (string.IsNullOrWhiteSpace(module.Description) ? "" : $"\n{module.Description}"),
                RelatedEntityType = "Module",
                RelatedEntityId = module.Id,
                CourseId = module.CourseId,
                CourseName = courseName
            });
        }

        // The same rule as the course broadcast applies: an empty list skips the insert, and 0
        // from a non-empty list throws.
        if (notifications.Count > 0 && await _repository.CreateBulkAsync(notifications) == 0)
            throw new InvalidOperationException("The NewModule notices could not be queued.");
    }

    public async Task EnqueueNewStudyMaterialAsync(Models.StudyMaterial material)
    {
        // The material holds only a module id, so the module is loaded to reach the course id and
        // client id.
        var module = await _context.Modules
            .Where(m => m.Id == material.ModuleId)
            .FirstOrDefaultAsync();

        // A missing module ends the call without queueing anything.
        if (module is null)
            return;

        var courseName = await _context.Courses
            .Where(c => c.Id == module.CourseId)
            .Select(c => c.Title)
            .FirstOrDefaultAsync() ?? "your course";

        // Notify enrolled students
        var studentIds = await _context.Enrollments
            .Where(e => e.CourseId == module.CourseId && e.IsActive && e.Status == "Active")
            .Select(e => e.StudentId)
            .Distinct()
            .ToListAsync();

        var notifications = new List<Models.WhatsAppNotification>();
        foreach (var userId in studentIds)
        {
            // Keyed by the material id, so several materials in the same module each produce their
            // own notice.
            if (await _repository.ExistsAsync(userId, "NewStudyMaterial", material.Id))
                continue;

            // MaterialType is written through its string form as stored.
            notifications.Add(new Models.WhatsAppNotification
            {
                ClientInformationId = module.ClientInformationId,
                UserId = userId,
                Type = "NewStudyMaterial",
                Title = $"New Material: {material.Title}",
                Message = $"📖 New study material in *{courseName}* (_{module.Title}_): *{material.Title}*" +
                          $"\nType: {material.MaterialType}",
                RelatedEntityType = "StudyMaterial",
                RelatedEntityId = material.Id,
                CourseId = module.CourseId,
                CourseName = courseName
            });
        }

        if (notifications.Count > 0 && await _repository.CreateBulkAsync(notifications) == 0)
            throw new InvalidOperationException("The NewStudyMaterial notices could not be queued.");
    }

    public async Task EnqueueNewTestAsync(Models.Test test)
    {
        // The test's module supplies the course id and client id, as it does for study material.
        var module = await _context.Modules
            .Where(m => m.Id == test.ModuleId)
            .FirstOrDefaultAsync();

        if (module is null)
            return;

        var courseName = await _context.Courses
            .Where(c => c.Id == module.CourseId)
            .Select(c => c.Title)
            .FirstOrDefaultAsync() ?? "your course";

        // Notify enrolled students
        var studentIds = await _context.Enrollments
            .Where(e => e.CourseId == module.CourseId && e.IsActive && e.Status == "Active")
            .Select(e => e.StudentId)
            .Distinct()
            .ToListAsync();

        var notifications = new List<Models.WhatsAppNotification>();
        foreach (var userId in studentIds)
        {
            if (await _repository.ExistsAsync(userId, "NewTest", test.Id))
                continue;

            // The start line uses the pattern "dddd, dd MMM yyyy HH:mm", so day and month names
            // follow the current culture, and the stored value is printed without time-zone
            // conversion. A DurationMinutes of 45 adds "Duration: 45 minutes"; a missing value
            // drops that line.
            notifications.Add(new Models.WhatsAppNotification
            {
                ClientInformationId = module.ClientInformationId,
                UserId = userId,
                Type = "NewTest",
                Title = $"New Test: {test.Title}",
                Message = $"📝 A new test has been added to *{courseName}*: _{test.Title}_" +
                          (test.StartDate.HasValue ? $"\n🕐 Starts: {test.StartDate:dddd, dd MMM yyyy HH:mm}" : "") +
                          (test.DurationMinutes.HasValue ? $"\n⏱ Duration: {test.DurationMinutes} minutes" : ""),
                RelatedEntityType = "Test",
                RelatedEntityId = test.Id,
                CourseId = module.CourseId,
                CourseName = courseName
            });
        }

        // An empty list skips the insert; 0 from a non-empty list throws.
        if (notifications.Count > 0 && await _repository.CreateBulkAsync(notifications) == 0)
            throw new InvalidOperationException("The NewTest notices could not be queued.");
    }
}
