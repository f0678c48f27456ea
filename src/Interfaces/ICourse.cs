/*
 * Property shape of a course, owned by an instructor, optionally tied to a program designer user,
 * and holding its modules and enrollments.
 */
using Models;

namespace DataLayer.Interfaces;

public interface ICourse
{
    Guid Id { get; set; }
    string Title { get; set; }
    string? Description { get; set; }
    Guid InstructorId { get; set; }
    /// <summary>
    /// Nullable, matching the optional ProgramDesigner navigation below.
    /// </summary>
    Guid? ProgramDesignerId { get; set; }
    DateTime CreatedAt { get; set; }
    DateTime? UpdatedAt { get; set; }
    Instructor Instructor { get; set; }
    User? ProgramDesigner { get; set; }
    ICollection<Module> Modules { get; set; }
    ICollection<Enrollment> Enrollments { get; set; }
}
