/*
 * Ties a token string to one user and client, with a target path, an optional label and an expiry.
 * IsUsed and UsedAt record its use, and it has no IsActive flag.
 */
namespace Models;

/// <summary>
/// A single-use sign-in link for a user.
/// </summary>
public class PreAuthToken
{
    public Guid Id { get; set; }
    public string Token { get; set; } = string.Empty;
    public Guid UserId { get; set; }
    public Guid ClientInformationId { get; set; }
    public string TargetPath { get; set; } = string.Empty;
    public string? Label { get; set; }
    public DateTime ExpiresAt { get; set; }
    public DateTime CreatedAt { get; set; }
    public bool IsUsed { get; set; }
    public DateTime? UsedAt { get; set; }
    public User User { get; set; } = null!;
}
