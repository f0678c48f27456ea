using DataLayer.Interfaces;

namespace Models;

/// <summary>
/// The instructor record of a user.
/// </summary>
public class Instructor : BaseEntity, IInstructor
{
    public Guid UserId { get; set; }
    public decimal Rating { get; set; }
    public User User { get; set; } = null!;
    public ICollection<Course> Courses { get; set; } = new List<Course>();
}
