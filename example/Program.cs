// The caller's part: register the context with the Pomelo provider, hand it and a logger to the
// repositories, then go from a new client to a queued WhatsApp notice about a new module.
using DataLayer;
using DataLayer.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Models;
using MySqlConnector;

// The connection string comes from the DATALAYER_CONNECTION_STRING environment variable, with a
// local default when that variable is unset.
var connectionString = Environment.GetEnvironmentVariable("DATALAYER_CONNECTION_STRING")
    ?? "Server=localhost;Database=datalayer;User ID=datalayer;Password=datalayer";
// ServerVersion.AutoDetect opens a connection to read the server version. Its copy of the
// connection string has the database name cleared, so it can connect before EnsureCreatedAsync has
// made that database.
var options = new DbContextOptionsBuilder<OnlineEducationContext>()
    .UseMySql(connectionString, ServerVersion.AutoDetect(
        new MySqlConnectionStringBuilder(connectionString) { Database = "" }.ConnectionString))
    .Options;
await using var context = new OnlineEducationContext(options);
// Creates the database and schema from the model if they are absent; it applies no migrations.
await context.Database.EnsureCreatedAsync();

using var loggers = LoggerFactory.Create(builder => builder.AddConsole().SetMinimumLevel(LogLevel.Warning));
// Each repository gets a typed logger from the one factory, which passes only warnings and above
// to the console.
ILogger<T> Log<T>() => loggers.CreateLogger<T>();

var client = new ClientInformation { Name = "Example Academy", ClientInformationCode = "EXAMPLE" };
// The client repository's AddAsync only stages the row, as its tests show, so the next line's save
// writes it before users and courses refer to client.Id.
await new ClientInformationRepository(context, Log<ClientInformationRepository>()).AddAsync(client);
await context.SaveChangesAsync();

var users = new UserRepository(context, Log<UserRepository>());
// These repositories return the added entity, and its Id becomes a foreign key of the rows added
// after it.
var role = await new RoleRepository(context, Log<RoleRepository>()).AddAsync(new Role { Name = "Student" });
var teacher = await users.AddAsync(new User
{
    UserName = "teacher", Email = "teacher@example.org", RoleId = role.Id, ClientInformationId = client.Id
});
// Only the student has a phone number, and only the student is enrolled in the course below.
var student = await users.AddAsync(new User
{
    UserName = "student", Email = "student@example.org", RoleId = role.Id, ClientInformationId = client.Id,
    PhoneNumber = "+441234567890"
});
var instructor = await new InstructorRepository(context, Log<InstructorRepository>())
    .AddAsync(new Instructor { UserId = teacher.Id });
var course = await new CourseRepository(context, Log<CourseRepository>()).AddAsync(new Course
{
    Title = "Databases 101", InstructorId = instructor.Id, ClientInformationId = client.Id
});
await new EnrollmentRepository(context, Log<EnrollmentRepository>()).AddAsync(new Enrollment
{
    CourseId = course!.Id, StudentId = student.Id, Status = "Active", EnrolledAt = DateTime.UtcNow
});
var module = await new ModuleRepository(context, Log<ModuleRepository>()).AddAsync(new Module
{
    CourseId = course.Id, ClientInformationId = client.Id, Title = "Joins", SequenceOrder = 1
});

var whatsApp = new WhatsAppNotificationRepository(context, Log<WhatsAppNotificationRepository>());
await new WhatsAppNotificationEnqueuer(context, whatsApp).EnqueueNewModuleAsync(module!);

// Lists the notices pending as of now and prints each recipient's name and number with the title
// and message.
foreach (var notice in await whatsApp.GetPendingAsync(DateTime.UtcNow))
    Console.WriteLine($"{notice.User.UserName} ({notice.User.PhoneNumber}): {notice.Title}\n{notice.Message}\n");
