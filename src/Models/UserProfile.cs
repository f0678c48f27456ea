using System.ComponentModel.DataAnnotations;
using DataLayer.Interfaces;

namespace Models;

/// <summary>
/// Personal details of a user, keyed by the user's id.
/// </summary>
public class UserProfile : IUserProfile
{
    [Key]
    public Guid UserId { get; set; }
    public string FirstName { get; set; } = string.Empty;
    public string LastName { get; set; } = string.Empty;
    public string? Bio { get; set; }
    public string? ProfileImageUrl { get; set; }
    public bool IsActive { get; set; } = true;
    public DateTime? UpdatedAt { get; set; }
    public User User { get; set; } = null!;
}
