namespace Models;

/// <summary>
/// A chat message between an instructor and a student of a course.
/// </summary>
public class InstructorChatMessage
{
    public Guid Id { get; set; }
    public Guid CourseId { get; set; }
    public Guid InstructorUserId { get; set; }
    public Guid StudentId { get; set; }
    public Course Course { get; set; } = null!;
    public User InstructorUser { get; set; } = null!;
    public User Student { get; set; } = null!;
}
