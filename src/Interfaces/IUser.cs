/*
 * Property shape of a user account with a password hash, a role, an active flag, a last login
 * time, a profile and enrollments.
 */
using Models;

namespace DataLayer.Interfaces;

public interface IUser
{
    Guid Id { get; set; }
    string UserName { get; set; }
    string Email { get; set; }
    string PasswordHash { get; set; }
    Guid RoleId { get; set; }
    bool IsActive { get; set; }
    DateTime CreatedAt { get; set; }
    /// <summary>
    /// Null when no login time has been recorded.
    /// </summary>
    DateTime? LastLoginAt { get; set; }
    Role Role { get; set; }
    UserProfile UserProfile { get; set; }
    ICollection<Enrollment> Enrollments { get; set; }
}
