/*
 * Property shape of a user's profile, keyed by UserId with no Id of its own.
 */
using Models;

namespace DataLayer.Interfaces;

public interface IUserProfile
{
    Guid UserId { get; set; }
    string FirstName { get; set; }
    string LastName { get; set; }
    string? Bio { get; set; }
    string? ProfileImageUrl { get; set; }
    User User { get; set; }
}
