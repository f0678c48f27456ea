/*
 * Base class for the repository tests, against a real MySQL server. The first context built
 * triggers a lazy step that detects the server version and drops and recreates the tests' database
 * from the model; every later context reuses that version. Tests run one at a time, as the
 * assembly attribute sets, since all share this database. The Add helpers build each parent a row
 * needs first and give text fields unique values, so lookups on them find only the test's rows.
 */
using DataLayer.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Models;
using MySqlConnector;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DataLayer.Tests;

/// <summary>
/// Registers OnlineEducationContext with UseMySql as a caller does, against the server named by
/// DATALAYER_CONNECTION_STRING, in a database of the tests' own that is made afresh once per run.
/// The Add helpers set up rows through the library's repositories.
/// </summary>
public abstract class TestDb : IDisposable
{
    /// <summary>
    /// Server and login come from DATALAYER_CONNECTION_STRING or a local default; the database name
    /// is cleared so this builder names the server only.
    /// </summary>
    private static readonly MySqlConnectionStringBuilder Server = new(
        Environment.GetEnvironmentVariable("DATALAYER_CONNECTION_STRING")
        ?? "Server=localhost;Database=datalayer;User ID=datalayer;Password=datalayer") { Database = "" };

    /// <summary>
    /// Same server and login with the database set to datalayer_tests, the only database the run
    /// drops and creates.
    /// </summary>
    private static readonly string ConnectionString =
        new MySqlConnectionStringBuilder(Server.ConnectionString) { Database = "datalayer_tests" }.ConnectionString;

    /// <summary>
    /// Lazy runs detection and drop-and-create once per test process, on the first NewContext call,
    /// which the first test's Context field makes. Detection uses the server-only connection, so
    /// the tests' database need not exist yet.
    /// </summary>
    private static readonly Lazy<ServerVersion> Version = new(() =>
    {
        var version = ServerVersion.AutoDetect(Server.ConnectionString);
        using var context = NewContext(version);
        context.Database.EnsureDeleted();
        context.Database.EnsureCreated();
        return version;
    });

    /// <summary>
    /// One context per test instance, shared by the Add helpers and most repositories in the test,
    /// so what they add stays tracked in it.
    /// </summary>
    protected readonly OnlineEducationContext Context = NewContext();

    private static OnlineEducationContext NewContext(ServerVersion version) =>
        new(new DbContextOptionsBuilder<OnlineEducationContext>().UseMySql(ConnectionString, version).Options);

    /// <summary>A context of its own, as a caller's next request has.</summary>
    protected static OnlineEducationContext NewContext() => NewContext(Version.Value);

    /// <summary>
    /// A logger that discards everything.
    /// </summary>
    protected static ILogger<T> Log<T>() => NullLogger<T>.Instance;

    /// <summary>
    /// xUnit makes a new instance for each test, so each test's context is disposed when that test
    /// ends.
    /// </summary>
    public void Dispose() => Context.Dispose();

    /// <summary>
    /// Unique("role") gives role- followed by the 32 hex digits of a new GUID.
    /// </summary>
    protected static string Unique(string prefix) => $"{prefix}-{Guid.NewGuid():N}";

    /// <summary>A time the database stores exactly, for the lookups that match on equality.</summary>
    protected static DateTime Second(int daysAgo = 0) =>
        DateTime.UtcNow.Date.AddDays(-daysAgo).AddSeconds(Random.Shared.Next(86400));

    /// <summary>
    /// Each user gets a role of its own, made first because the user refers to it.
    /// </summary>
    protected async Task<User> AddUserAsync(string? phone = null, Guid clientId = default)
    {
        var role = await new RoleRepository(Context, Log<RoleRepository>()).AddAsync(new Role { Name = Unique("role") });
        return (await new UserRepository(Context, Log<UserRepository>()).AddAsync(new User
        {
            UserName = Unique("user"), Email = Unique("mail"), RoleId = role.Id, PhoneNumber = phone,
            ClientInformationId = clientId
        }))!;
    }

    /// <summary>
    /// A new user and an instructor for them are made before the course, so no two courses share an
    /// instructor.
    /// </summary>
    protected async Task<Course> AddCourseAsync(Guid clientId = default)
    {
        var user = await AddUserAsync();
        var instructor = await new InstructorRepository(Context, Log<InstructorRepository>())
            .AddAsync(new Instructor { UserId = user.Id });
        return (await new CourseRepository(Context, Log<CourseRepository>()).AddAsync(new Course
        {
            Title = Unique("course"), InstructorId = instructor.Id, ClientInformationId = clientId
        }))!;
    }

    protected async Task<Module> AddModuleAsync(Course course) =>
        (await new ModuleRepository(Context, Log<ModuleRepository>()).AddAsync(new Module
        {
            CourseId = course.Id, ClientInformationId = course.ClientInformationId, Title = Unique("module")
        }))!;

    /// <summary>
    /// EnrolledAt is a whole-second time so lookups by enrollment time can match it.
    /// </summary>
    protected async Task<Enrollment> AddEnrollmentAsync(Course course, User student, string status = "Active") =>
        await new EnrollmentRepository(Context, Log<EnrollmentRepository>()).AddAsync(new Enrollment
        {
            CourseId = course.Id, StudentId = student.Id, Status = status, EnrolledAt = Second()
        });

    protected async Task<Test> AddTestAsync(Module module) =>
        (await new TestRepository(Context, Log<TestRepository>()).AddAsync(new Test
        {
            ModuleId = module.Id, Title = Unique("test"), TotalMarks = 10
        }))!;

    /// <summary>
    /// Builds a module and a text material, then adds the content with its pages in one call; pages
    /// keep the numbers and order given, so AddContentAsync(3, 1, 2) adds pages 3, 1 and 2.
    /// </summary>
    protected async Task<StudyMaterialContent> AddContentAsync(params int[] pageNumbers)
    {
        var module = await AddModuleAsync(await AddCourseAsync());
        var material = await new StudyMaterialRepository(Context, Log<StudyMaterialRepository>())
            .AddAsync(new StudyMaterial { ModuleId = module.Id, Title = Unique("material"), MaterialType = "Text" });
        var content = new StudyMaterialContent { StudyMaterialId = material!.Id };
        foreach (var number in pageNumbers)
            content.Pages.Add(new StudyMaterialPage { PageNumber = number });
        return await new StudyMaterialContentRepository(Context, Log<StudyMaterialContentRepository>()).AddAsync(content);
    }

    protected async Task<Question> AddQuestionAsync(Test test, string type = "MultipleChoice") =>
        await new QuestionRepository(Context, Log<QuestionRepository>()).AddAsync(new Question
        {
            TestId = test.Id, QuestionText = Unique("question"), QuestionType = type, Marks = 2
        });

    /// <summary>
    /// Attempts start as InProgress unless told otherwise, with a whole-second AttemptDate for the
    /// date lookup.
    /// </summary>
    protected async Task<TestAttempt> AddAttemptAsync(Test test, Enrollment enrollment, string status = "InProgress") =>
        (await new TestAttemptRepository(Context, Log<TestAttemptRepository>()).AddAsync(new TestAttempt
        {
            TestId = test.Id, StudentId = enrollment.StudentId, EnrollmentId = enrollment.Id, Status = status,
            AttemptDate = Second()
        }))!;

    protected async Task<StudentGroup> AddGroupAsync(User creator) =>
        await new StudentGroupRepository(Context, Log<StudentGroupRepository>()).AddAsync(new StudentGroup
        {
            Name = Unique("group"), GroupType = "Study", CreatedBy = creator.Id
        });

    protected async Task<ClientInformation> AddClientAsync(Guid? parentId = null, DateTime? endDate = null, bool active = true)
    {
        var client = new ClientInformation
        {
            Name = Unique("client"), ClientInformationCode = Unique("code"), Domain = Unique("domain"),
            ParentId = parentId, SubscriptionEndDate = endDate, IsActive = active
        };
        // After the repository call the shared context is saved, and the object built here is what
        // is returned.
        await new ClientInformationRepository(Context, Log<ClientInformationRepository>()).AddAsync(client);
        await Context.SaveChangesAsync();
        return client;
    }
}
