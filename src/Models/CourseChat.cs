namespace Models;

/// <summary>
/// A course chat.
/// </summary>
public class CourseChat
{
    public Guid Id { get; set; }
}
