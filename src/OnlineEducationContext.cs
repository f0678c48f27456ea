/*
 * Defines the Entity Framework Core session for the online education database. It exposes one
 * DbSet per stored entity, pins each to an explicit table name, and sets the foreign keys, delete
 * rules and decimal precision that shape the schema. Callers query and save through the sets. EF
 * Core calls OnModelCreating itself when it first builds the model, and that model then drives
 * both queries and migrations. Content hangs off courses in cascading chains, while most links to
 * users are Restrict, so the order of deletes matters.
 */
using Microsoft.EntityFrameworkCore;
using Models;

namespace DataLayer;

/// <summary>
/// Receives its provider and connection settings only through the injected options, so the class
/// works with whatever the host registers. An instance tracks the entities it loads and is not
/// thread-safe, so it should not be shared across concurrent operations.
/// </summary>
public class OnlineEducationContext(DbContextOptions<OnlineEducationContext> options) : DbContext(options)
{
    // Identity & Access
    public DbSet<Role> Roles { get; set; }
    /// <summary>
    /// Users is the row most other tables point at. Because most of those links use Restrict,
    /// deleting a user fails at the database while enrollments, test attempts, group memberships,
    /// chat messages or announcements still reference it.
    /// </summary>
    public DbSet<User> Users { get; set; }
    /// <summary>
    /// Each profile belongs to exactly one user through UserId, and deleting the user cascades to
    /// the profile.
    /// </summary>
    public DbSet<UserProfile> UserProfiles { get; set; }
    /// <summary>
    /// Instructor rows cascade away with their user, but a course's link to its instructor is
    /// Restrict, so deleting a user whose instructor row still owns courses is refused. The user
    /// side is configured with WithMany(), so nothing here limits a user to one instructor row.
    /// </summary>
    public DbSet<Instructor> Instructors { get; set; }

    // Course Management
    public DbSet<Course> Courses { get; set; }
    /// <summary>
    /// Modules require a course and are removed with it, and removing a module cascades on to its
    /// study materials and tests.
    /// </summary>
    public DbSet<Module> Modules { get; set; }
    /// <summary>
    /// Study materials require a module. Each can own one StudyMaterialContent, which owns its
    /// StudyMaterialPages, and both cascade on delete, as do StudentProgress rows that point at the
    /// material.
    /// </summary>
    public DbSet<StudyMaterial> StudyMaterials { get; set; }

    // Enrollment
    public DbSet<Enrollment> Enrollments { get; set; }

    // Assessment
    public DbSet<Test> Tests { get; set; }
    /// <summary>
    /// Questions belong to one test and take their Answers with them when deleted.
    /// </summary>
    public DbSet<Question> Questions { get; set; }
    public DbSet<Answer> Answers { get; set; }
    /// <summary>
    /// An attempt needs a test, a student and an enrollment, and only the test link cascades. While
    /// the attempt exists, deleting its student or its enrollment row directly is refused. GradedBy
    /// is nullable and also Restrict.
    /// </summary>
    public DbSet<TestAttempt> TestAttempts { get; set; }
    /// <summary>
    /// Assessment answers are removed with their attempt. Their Question link is Restrict, so a
    /// question with recorded answers cannot be deleted on its own until those answers are gone.
    /// </summary>
    public DbSet<AssessmentAnswer> AssessmentAnswers { get; set; }

    // Progress
    public DbSet<StudentProgress> StudentProgress { get; set; }

    // Misc
    public DbSet<Category> Categories { get; set; }
    /// <summary>
    /// Settings, like Roles, Categories, CourseChats, AnalyticsCache, ActivityLogs,
    /// WhatsAppNotifications and PreAuthTokens, gets a table name below but no explicit
    /// relationship. Any keys or links it has come from EF Core conventions applied to its model
    /// class.
    /// </summary>
    public DbSet<Settings> Settings { get; set; }
    /// <summary>
    /// ClientInformation rows form a tree through a nullable ParentId. Under the Restrict rules, a
    /// parent with children, or a row referenced by a Notification, cannot be deleted until those
    /// rows are repointed or removed.
    /// </summary>
    public DbSet<ClientInformation> ClientInformations { get; set; }
    /// <summary>
    /// A group may point at a course, a module and an instructor, and must name its creator; all
    /// four links are Restrict. Deleting a group cascades to its members, group course enrollments
    /// and announcements, and sets StudentGroupId to null on its calendar events.
    /// </summary>
    public DbSet<StudentGroup> StudentGroups { get; set; }
    /// <summary>
    /// Members cascade with their group. The student link and the three optional added, approved
    /// and removed user links are all Restrict.
    /// </summary>
    public DbSet<StudentGroupMember> StudentGroupMembers { get; set; }
    /// <summary>
    /// Cascades from both the group and the course, so deleting either one removes the row.
    /// </summary>
    public DbSet<GroupCourseEnrollment> GroupCourseEnrollments { get; set; }
    public DbSet<StudyMaterialContent> StudyMaterialContents { get; set; }
    public DbSet<StudyMaterialPage> StudyMaterialPages { get; set; }
    public DbSet<CourseChat> CourseChats { get; set; }
    public DbSet<AnalyticsCache> AnalyticsCache { get; set; }
    public DbSet<ActivityLog> ActivityLogs { get; set; }
    /// <summary>
    /// Each message requires a course, an instructor user and a student. It is deleted with the
    /// course, but it blocks deletion of either user.
    /// </summary>
    public DbSet<InstructorChatMessage> InstructorChatMessages { get; set; }
    /// <summary>
    /// Announcements cascade with their group and block deletion of the sending user.
    /// </summary>
    public DbSet<GroupAnnouncement> GroupAnnouncements { get; set; }
    /// <summary>
    /// An event is deleted with the user who created it, and it keeps its row with a null group
    /// when its group is deleted. It blocks deletion of its optional target user.
    /// </summary>
    public DbSet<CalendarEventItem> CalendarEventItems { get; set; }
    /// <summary>
    /// A notification is removed with its recipient. When the actor user is deleted it keeps its
    /// row and ActorUserId is cleared. It must reference a ClientInformation row, which it then
    /// protects from deletion.
    /// </summary>
    public DbSet<Notification> Notifications { get; set; }
    public DbSet<WhatsAppNotification> WhatsAppNotifications { get; set; }
    public DbSet<PreAuthToken> PreAuthTokens { get; set; }


    /// <summary>
    /// EF Core runs this once per context type and caches the model for later instances, so it must
    /// not depend on per-instance state. Worked delete: removing a Course cascades to its Modules,
    /// Enrollments, GroupCourseEnrollments and InstructorChatMessages. From each Module it
    /// continues to StudyMaterials, their content and pages, and Tests with their Questions,
    /// Answers, TestAttempts and AssessmentAnswers. A StudentGroup still pointing at the course or
    /// one of its modules makes the delete fail.
    /// </summary>
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        
        // Each explicit table name matches its DbSet name, so renaming a DbSet property does not
        // rename its table. StudentProgress and AnalyticsCache stay singular.
        modelBuilder.Entity<Role>().ToTable("Roles");
        modelBuilder.Entity<User>().ToTable("Users");
        modelBuilder.Entity<UserProfile>().ToTable("UserProfiles");
        modelBuilder.Entity<Instructor>().ToTable("Instructors");
        modelBuilder.Entity<Course>().ToTable("Courses");
        modelBuilder.Entity<Module>().ToTable("Modules");
        modelBuilder.Entity<StudyMaterial>().ToTable("StudyMaterials");
        modelBuilder.Entity<Enrollment>().ToTable("Enrollments");
        modelBuilder.Entity<Test>().ToTable("Tests");
        modelBuilder.Entity<Question>().ToTable("Questions");
        modelBuilder.Entity<Answer>().ToTable("Answers");
        modelBuilder.Entity<TestAttempt>().ToTable("TestAttempts");
        modelBuilder.Entity<AssessmentAnswer>().ToTable("AssessmentAnswers");
        modelBuilder.Entity<StudentProgress>().ToTable("StudentProgress");
        modelBuilder.Entity<Category>().ToTable("Categories");
        modelBuilder.Entity<Settings>().ToTable("Settings");
        modelBuilder.Entity<ClientInformation>().ToTable("ClientInformations");
        modelBuilder.Entity<StudentGroup>().ToTable("StudentGroups");
        modelBuilder.Entity<StudentGroupMember>().ToTable("StudentGroupMembers");
        modelBuilder.Entity<GroupCourseEnrollment>().ToTable("GroupCourseEnrollments");
        modelBuilder.Entity<StudyMaterialContent>().ToTable("StudyMaterialContents");
        modelBuilder.Entity<StudyMaterialPage>().ToTable("StudyMaterialPages");
        modelBuilder.Entity<CourseChat>().ToTable("CourseChats");
        modelBuilder.Entity<AnalyticsCache>().ToTable("AnalyticsCache");
        modelBuilder.Entity<ActivityLog>().ToTable("ActivityLogs");
        modelBuilder.Entity<InstructorChatMessage>().ToTable("InstructorChatMessages");
        modelBuilder.Entity<GroupAnnouncement>().ToTable("GroupAnnouncements");
        modelBuilder.Entity<CalendarEventItem>().ToTable("CalendarEventItems");
        modelBuilder.Entity<Notification>().ToTable("Notifications");
        modelBuilder.Entity<WhatsAppNotification>().ToTable("WhatsAppNotifications");
        modelBuilder.Entity<PreAuthToken>().ToTable("PreAuthTokens");

        // User → UserProfile (1:1)
        modelBuilder.Entity<UserProfile>()
            .HasOne(up => up.User)
            .WithOne(u => u.UserProfile)
            .HasForeignKey<UserProfile>(up => up.UserId)
            .OnDelete(DeleteBehavior.Cascade);

        // Instructor → User
        modelBuilder.Entity<Instructor>()
            .HasOne(i => i.User)
            .WithMany()
            .HasForeignKey(i => i.UserId)
            .OnDelete(DeleteBehavior.Cascade);

        // Instructor → Course
        modelBuilder.Entity<Course>()
            .HasOne(c => c.Instructor)
            .WithMany(i => i.Courses)
            .HasForeignKey(c => c.InstructorId)
            .IsRequired()
            .OnDelete(DeleteBehavior.Restrict);

        // Course ↔ Program Designer (optional, user FK)
        modelBuilder.Entity<Course>()
            .HasOne(c => c.ProgramDesigner)
            .WithMany()
            .HasForeignKey(c => c.ProgramDesignerId)
            .IsRequired(false)
            .OnDelete(DeleteBehavior.Restrict);

        // Course → Module
        modelBuilder.Entity<Module>()
            .HasOne(m => m.Course)
            .WithMany(c => c.Modules)
            .HasForeignKey(m => m.CourseId)
            .IsRequired()
            .OnDelete(DeleteBehavior.Cascade);

        // Module → StudyMaterial
        modelBuilder.Entity<StudyMaterial>()
            .HasOne(sm => sm.Module)
            .WithMany(m => m.StudyMaterials)
            .HasForeignKey(sm => sm.ModuleId)
            .IsRequired()
            .OnDelete(DeleteBehavior.Cascade);

        // StudyMaterial → StudyMaterialContent (1:1)
        modelBuilder.Entity<StudyMaterialContent>()
            .HasOne(sc => sc.StudyMaterial)
            .WithOne(sm => sm.Content)
            .HasForeignKey<StudyMaterialContent>(sc => sc.StudyMaterialId)
            .IsRequired()
            .OnDelete(DeleteBehavior.Cascade);

        // StudyMaterialContent → StudyMaterialPage
        modelBuilder.Entity<StudyMaterialPage>()
            .HasOne(sp => sp.StudyMaterialContent)
            .WithMany(sc => sc.Pages)
            .HasForeignKey(sp => sp.StudyMaterialContentId)
            .IsRequired()
            .OnDelete(DeleteBehavior.Cascade);

        // Enrollment → Course
        modelBuilder.Entity<Enrollment>()
            .HasOne(e => e.Course)
            .WithMany(c => c.Enrollments)
            .HasForeignKey(e => e.CourseId)
            .IsRequired()
            .OnDelete(DeleteBehavior.Cascade);

        // Enrollment → User (Student)
        modelBuilder.Entity<Enrollment>()
            .HasOne(e => e.Student)
            .WithMany(u => u.Enrollments)
            .HasForeignKey(e => e.StudentId)
            .IsRequired()
            .OnDelete(DeleteBehavior.Restrict);

        // Module → Test
        modelBuilder.Entity<Test>()
            .HasOne(t => t.Module)
            .WithMany(m => m.Tests)
            .HasForeignKey(t => t.ModuleId)
            .IsRequired()
            .OnDelete(DeleteBehavior.Cascade);

        // Test → Question
        modelBuilder.Entity<Question>()
            .HasOne(q => q.Test)
            .WithMany(t => t.Questions)
            .HasForeignKey(q => q.TestId)
            .IsRequired()
            .OnDelete(DeleteBehavior.Cascade);

        // Question → Answer
        modelBuilder.Entity<Answer>()
            .HasOne(a => a.Question)
            .WithMany(q => q.Answers)
            .HasForeignKey(a => a.QuestionId)
            .IsRequired()
            .OnDelete(DeleteBehavior.Cascade);

        // Test → TestAttempt
        modelBuilder.Entity<TestAttempt>()
            .HasOne(ta => ta.Test)
            .WithMany(t => t.TestAttempts)
            .HasForeignKey(ta => ta.TestId)
            .IsRequired()
            .OnDelete(DeleteBehavior.Cascade);

        // TestAttempt → User
        modelBuilder.Entity<TestAttempt>()
            .HasOne(ta => ta.Student)
            .WithMany(u => u.TestAttempts)
            .HasForeignKey(ta => ta.StudentId)
            .IsRequired()
            .OnDelete(DeleteBehavior.Restrict);

        // TestAttempt → Enrollment
        modelBuilder.Entity<TestAttempt>()
            .HasOne(ta => ta.Enrollment)
            .WithMany()
            .HasForeignKey(ta => ta.EnrollmentId)
            .IsRequired()
            .OnDelete(DeleteBehavior.Restrict);

        // TestAttempt → Grader (optional user)
        modelBuilder.Entity<TestAttempt>()
            .HasOne(ta => ta.Grader)
            .WithMany()
            .HasForeignKey(ta => ta.GradedBy)
            .IsRequired(false)
            .OnDelete(DeleteBehavior.Restrict);

        // AssessmentAnswer → TestAttempt
        modelBuilder.Entity<AssessmentAnswer>()
            .HasOne(aa => aa.TestAttempt)
            .WithMany()
            .HasForeignKey(aa => aa.TestAttemptId)
            .IsRequired()
            .OnDelete(DeleteBehavior.Cascade);

        // AssessmentAnswer → Question
        modelBuilder.Entity<AssessmentAnswer>()
            .HasOne(aa => aa.Question)
            .WithMany()
            .HasForeignKey(aa => aa.QuestionId)
            .IsRequired()
            .OnDelete(DeleteBehavior.Restrict);

        // AssessmentAnswer → Grader (optional user)
        modelBuilder.Entity<AssessmentAnswer>()
            .HasOne(aa => aa.Grader)
            .WithMany()
            .HasForeignKey(aa => aa.GradedBy)
            .IsRequired(false)
            .OnDelete(DeleteBehavior.Restrict);

        // StudentProgress → Enrollment
        modelBuilder.Entity<StudentProgress>()
            .HasOne(sp => sp.Enrollment)
            .WithMany()
            .HasForeignKey(sp => sp.EnrollmentId)
            .IsRequired()
            .OnDelete(DeleteBehavior.Cascade);

        // StudentProgress → StudyMaterial
        modelBuilder.Entity<StudentProgress>()
            .HasOne(sp => sp.StudyMaterial)
            .WithMany(sm => sm.StudentProgress)
            .HasForeignKey(sp => sp.StudyMaterialId)
            .IsRequired()
            .OnDelete(DeleteBehavior.Cascade);

        // Decimal precision constraints
        modelBuilder.Entity<Course>()
            .Property(c => c.AverageRating)
            .HasPrecision(3, 2);

        // Precision 5 with scale 2 leaves three integer digits, so the column holds values up to
        // 999.99 and a full 100 percent is stored as 100.00. AverageRating above, at (3, 2), tops
        // out at 9.99.
        modelBuilder.Entity<Course>()
            .Property(c => c.CompletionRate)
            .HasPrecision(5, 2);

        // Three digits with two after the point allow ratings such as 4.75, but not 10.00, which
        // needs four digits.
        modelBuilder.Entity<Instructor>()
            .Property(i => i.Rating)
            .HasPrecision(3, 2);

        // A progress of 37.5 percent is stored as 37.50. The column format is all that is fixed
        // here; no check constraint limits the value to 100.
        modelBuilder.Entity<Enrollment>()
            .Property(e => e.ProgressPercent)
            .HasPrecision(5, 2);

        // The column accepts any value up to 999.99 with two decimals, and nothing in this mapping
        // restricts a grade to a narrower range.
        modelBuilder.Entity<Enrollment>()
            .Property(e => e.FinalGrade)
            .HasPrecision(5, 2);

        // An average is kept to two decimal places, so a computed mean such as 82.3333 cannot be
        // held at full precision.
        modelBuilder.Entity<Enrollment>()
            .Property(e => e.AverageTestScore)
            .HasPrecision(5, 2);

        // Weightage is stored per test as a two-decimal percentage. Nothing here checks that the
        // weights of a module's tests add up to any total.
        modelBuilder.Entity<Test>()
            .Property(t => t.WeightagePercent)
            .HasPrecision(5, 2);

        // Partial credit uses the same two-decimal percentage format, for example 50.00 for half
        // credit.
        modelBuilder.Entity<Answer>()
            .Property(a => a.PartialCreditPercent)
            .HasPrecision(5, 2);

        // StudentAnswer has no DbSet and no ToTable call in this context, so this call alone adds
        // it to the model, under EF Core's default table naming.
        modelBuilder.Entity<StudentAnswer>()
            .Property(sa => sa.MarksObtained)
            .HasPrecision(5, 2);

        // An attempt's score percentage is held as a two-decimal value, for example 66.67 for two
        // of three.
        modelBuilder.Entity<TestAttempt>()
            .Property(ta => ta.ScorePercent)
            .HasPrecision(5, 2);

        // Per-material progress uses the same (5, 2) format as the enrollment-level
        // ProgressPercent.
        modelBuilder.Entity<StudentProgress>()
            .Property(sp => sp.ProgressPercent)
            .HasPrecision(5, 2);

        // Marks for one answer are limited to 999.99 with two decimals.
        modelBuilder.Entity<AssessmentAnswer>()
            .Property(aa => aa.MarksObtained)
            .HasPrecision(5, 2);

        // The AI-produced score is stored in the same (5, 2) format as MarksObtained, beside it on
        // the same row.
        modelBuilder.Entity<AssessmentAnswer>()
            .Property(aa => aa.AIScore)
            .HasPrecision(5, 2);

        // Student Group → Course
        modelBuilder.Entity<StudentGroup>()
            .HasOne(sg => sg.Course)
            .WithMany()
            .HasForeignKey(sg => sg.CourseId)
            .IsRequired(false)
            .OnDelete(DeleteBehavior.Restrict);

        // Student Group → Module
        modelBuilder.Entity<StudentGroup>()
            .HasOne(sg => sg.Module)
            .WithMany()
            .HasForeignKey(sg => sg.ModuleId)
            .IsRequired(false)
            .OnDelete(DeleteBehavior.Restrict);

        // Student Group → Creator (User)
        modelBuilder.Entity<StudentGroup>()
            .HasOne(sg => sg.Creator)
            .WithMany()
            .HasForeignKey(sg => sg.CreatedBy)
            .IsRequired()
            .OnDelete(DeleteBehavior.Restrict);

        // Student Group → Instructor
        modelBuilder.Entity<StudentGroup>()
            .HasOne(sg => sg.Instructor)
            .WithMany()
            .HasForeignKey(sg => sg.InstructorId)
            .IsRequired(false)
            .OnDelete(DeleteBehavior.Restrict);

        // Student Group Member → Student Group
        modelBuilder.Entity<StudentGroupMember>()
            .HasOne(sgm => sgm.StudentGroup)
            .WithMany(sg => sg.Members)
            .HasForeignKey(sgm => sgm.StudentGroupId)
            .IsRequired()
            .OnDelete(DeleteBehavior.Cascade);

        // Student Group Member → Student (User)
        modelBuilder.Entity<StudentGroupMember>()
            .HasOne(sgm => sgm.Student)
            .WithMany()
            .HasForeignKey(sgm => sgm.StudentId)
            .IsRequired()
            .OnDelete(DeleteBehavior.Restrict);

        // Student Group Member → Added By (User)
        modelBuilder.Entity<StudentGroupMember>()
            .HasOne(sgm => sgm.AddedByUser)
            .WithMany()
            .HasForeignKey(sgm => sgm.AddedBy)
            .IsRequired(false)
            .OnDelete(DeleteBehavior.Restrict);

        // Student Group Member → Approved By (User)
        modelBuilder.Entity<StudentGroupMember>()
            .HasOne(sgm => sgm.ApprovedByUser)
            .WithMany()
            .HasForeignKey(sgm => sgm.ApprovedBy)
            .IsRequired(false)
            .OnDelete(DeleteBehavior.Restrict);

        // Student Group Member → Removed By (User)
        modelBuilder.Entity<StudentGroupMember>()
            .HasOne(sgm => sgm.RemovedByUser)
            .WithMany()
            .HasForeignKey(sgm => sgm.RemovedBy)
            .IsRequired(false)
            .OnDelete(DeleteBehavior.Restrict);

        // Group Course Enrollment → Student Group
        modelBuilder.Entity<GroupCourseEnrollment>()
            .HasOne(gce => gce.StudentGroup)
            .WithMany()
            .HasForeignKey(gce => gce.StudentGroupId)
            .IsRequired()
            .OnDelete(DeleteBehavior.Cascade);

        // Calendar Event → Created By User
        modelBuilder.Entity<CalendarEventItem>()
            .HasOne(e => e.CreatedByUser)
            .WithMany()
            .HasForeignKey(e => e.CreatedByUserId)
            .IsRequired()
            .OnDelete(DeleteBehavior.Cascade);

        // Calendar Event → Student Group (optional)
        modelBuilder.Entity<CalendarEventItem>()
            .HasOne(e => e.StudentGroup)
            .WithMany()
            .HasForeignKey(e => e.StudentGroupId)
            .IsRequired(false)
            .OnDelete(DeleteBehavior.SetNull);

        // Calendar Event → Target User (optional)
        modelBuilder.Entity<CalendarEventItem>()
            .HasOne(e => e.TargetUser)
            .WithMany()
            .HasForeignKey(e => e.TargetUserId)
            .IsRequired(false)
            .OnDelete(DeleteBehavior.Restrict);

        // Group Course Enrollment → Course
        modelBuilder.Entity<GroupCourseEnrollment>()
            .HasOne(gce => gce.Course)
            .WithMany()
            .HasForeignKey(gce => gce.CourseId)
            .IsRequired()
            .OnDelete(DeleteBehavior.Cascade);

        // Instructor Chat Message → Course
        modelBuilder.Entity<InstructorChatMessage>()
            .HasOne(m => m.Course)
            .WithMany()
            .HasForeignKey(m => m.CourseId)
            .IsRequired()
            .OnDelete(DeleteBehavior.Cascade);

        // Instructor Chat Message → Instructor User
        modelBuilder.Entity<InstructorChatMessage>()
            .HasOne(m => m.InstructorUser)
            .WithMany()
            .HasForeignKey(m => m.InstructorUserId)
            .IsRequired()
            .OnDelete(DeleteBehavior.Restrict);

        // Instructor Chat Message → Student User
        modelBuilder.Entity<InstructorChatMessage>()
            .HasOne(m => m.Student)
            .WithMany()
            .HasForeignKey(m => m.StudentId)
            .IsRequired()
            .OnDelete(DeleteBehavior.Restrict);

        // Group Announcement → Student Group
        modelBuilder.Entity<GroupAnnouncement>()
            .HasOne(a => a.StudentGroup)
            .WithMany()
            .HasForeignKey(a => a.StudentGroupId)
            .IsRequired()
            .OnDelete(DeleteBehavior.Cascade);

        // Group Announcement → Sender User
        modelBuilder.Entity<GroupAnnouncement>()
            .HasOne(a => a.SenderUser)
            .WithMany()
            .HasForeignKey(a => a.SenderUserId)
            .IsRequired()
            .OnDelete(DeleteBehavior.Restrict);

        // Notification → Recipient User
        modelBuilder.Entity<Notification>()
            .HasOne(n => n.User)
            .WithMany()
            .HasForeignKey(n => n.UserId)
            .IsRequired()
            .OnDelete(DeleteBehavior.Cascade);

        // Notification → Actor User (optional)
        modelBuilder.Entity<Notification>()
            .HasOne(n => n.ActorUser)
            .WithMany()
            .HasForeignKey(n => n.ActorUserId)
            .IsRequired(false)
            .OnDelete(DeleteBehavior.SetNull);

        // Notification → ClientInformation
        modelBuilder.Entity<Notification>()
            .HasOne(n => n.ClientInformation)
            .WithMany()
            .HasForeignKey(n => n.ClientInformationId)
            .IsRequired()
            .OnDelete(DeleteBehavior.Restrict);

        // ClientInformation self-referencing (hierarchy)
        modelBuilder.Entity<ClientInformation>()
            .HasOne(c => c.Parent)
            .WithMany(c => c.Children)
            .HasForeignKey(c => c.ParentId)
            .IsRequired(false)
            .OnDelete(DeleteBehavior.Restrict);
    }
}
