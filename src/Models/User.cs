/*
 * An account within one client and one role, with login details, an optional phone number and a
 * last login time. The profile uses the user's id as its key, and the collections list the user's
 * enrollments and test attempts.
 */
using DataLayer.Interfaces;

namespace Models;

/// <summary>
/// A platform account of one client.
/// </summary>
public class User : BaseEntity, IUser
{
    public string UserName { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public string PasswordHash { get; set; } = string.Empty;
    public string? PhoneNumber { get; set; }
    public Guid RoleId { get; set; }
    public Guid ClientInformationId { get; set; }
    public DateTime? LastLoginAt { get; set; }
    public Role Role { get; set; } = null!;
    public UserProfile UserProfile { get; set; } = null!;
    public ICollection<Enrollment> Enrollments { get; set; } = new List<Enrollment>();
    public ICollection<TestAttempt> TestAttempts { get; set; } = new List<TestAttempt>();
}
