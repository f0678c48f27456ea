using Models;

namespace DataLayer.Interfaces;

/// <summary>
/// One-time sign-in links that send a user to a target path.
/// </summary>
public interface IPreAuthTokenRepository
{
    /// <summary>
    /// Create a new pre-auth token for a user
    /// </summary>
    Task<PreAuthToken> CreateAsync(Guid userId, Guid clientInformationId, string targetPath, string? label, TimeSpan lifetime);

    /// <summary>
    /// Find and redeem a pre-auth token.
    /// </summary>
    Task<PreAuthToken?> RedeemAsync(string token);

    /// <summary>
    /// Cleanup expired/redeemed tokens older than the given age.
    /// </summary>
    Task<int> CleanupAsync(TimeSpan maxAge);
}
