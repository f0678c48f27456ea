/*
 * Describes a course of one client, linked to an instructor through InstructorId and optionally to
 * a program designer user, with stored rating and completion figures and its modules and
 * enrollments.
 */
using DataLayer.Interfaces;

namespace Models;

/// <summary>
/// A course of one client, taught by an instructor.
/// </summary>
public class Course : BaseEntity, ICourse
{
    public string Title { get; set; } = string.Empty;
    public string? Description { get; set; }
    public string? ShortDescription { get; set; }
    public Guid ClientInformationId { get; set; }
    public Guid InstructorId { get; set; }
    public Guid? ProgramDesignerId { get; set; }
    public decimal AverageRating { get; set; }
    public decimal CompletionRate { get; set; }
    /// <summary>
    /// null! only quiets the nullable warning; the property stays null until EF loads the relation
    /// or code assigns it.
    /// </summary>
    public Instructor Instructor { get; set; } = null!;
    public User? ProgramDesigner { get; set; }
    public ICollection<Module> Modules { get; set; } = new List<Module>();
    public ICollection<Enrollment> Enrollments { get; set; } = new List<Enrollment>();
}
