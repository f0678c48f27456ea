using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Models;
using DataLayer.Interfaces;

namespace DataLayer.Services;

/// <summary>
/// Issues single-use, expiring sign-in tokens for a user and device. Every public method catches
/// its own exceptions, logs them and returns null or 0, so callers never see an exception from
/// here.
/// </summary>
public class PreAuthTokenRepository : IPreAuthTokenRepository
{
    private readonly OnlineEducationContext _context;
    private readonly ILogger<PreAuthTokenRepository> _logger;

    public PreAuthTokenRepository(OnlineEducationContext context, ILogger<PreAuthTokenRepository> logger)
    {
        _context = context;
        _logger = logger;
    }

    /// <summary>
    /// Returns null if the insert fails. ExpiresAt is the current UTC time plus lifetime, so a zero
    /// or negative lifetime gives a token that is already expired.
    /// </summary>
    public async Task<PreAuthToken> CreateAsync(Guid userId, Guid clientInformationId, string targetPath, string label, TimeSpan lifetime)
    {
        try
        {
            var token = new PreAuthToken
            {
                Id = Guid.NewGuid(),
                Token = GenerateToken(),
                UserId = userId,
                ClientInformationId = clientInformationId,
                TargetPath = targetPath,
                Label = label,
                ExpiresAt = DateTime.UtcNow.Add(lifetime),
                CreatedAt = DateTime.UtcNow
            };

            _context.PreAuthTokens.Add(token);
            await _context.SaveChangesAsync();
            return token;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error creating pre-auth token for user {UserId}", userId);
            return null;
        }
    }

    public async Task<PreAuthToken> RedeemAsync(string token)
    {
        try
        {
            var entity = await _context.PreAuthTokens
                .Include(t => t.User)
                .FirstOrDefaultAsync(t => t.Token == token);

            if (entity == null)
            {
                _logger.LogWarning("Pre-auth token not found");
                return null;
            }

            // The three rejections log different warnings but all return null, so the caller
            // cannot tell not found, used and expired apart.
            if (entity.IsUsed)
            {
                _logger.LogWarning("Pre-auth token already used");
                return null;
            }

            // Expiry is compared in UTC, matching how CreateAsync sets ExpiresAt. A token whose
            // ExpiresAt equals the current instant still passes.
            if (entity.ExpiresAt < DateTime.UtcNow)
            {
                _logger.LogWarning("Pre-auth token expired");
                return null;
            }

            // Marking the token used, rather than deleting it, lets the IsUsed check refuse a
            // second redemption. CleanupAsync removes the row later. The update only matches a row
            // that is still unused, so of two redemptions at the same moment only one succeeds.
            var usedAt = DateTime.UtcNow;
            if (await _context.PreAuthTokens.Where(t => t.Id == entity.Id && !t.IsUsed).ExecuteUpdateAsync(s => s
                    .SetProperty(t => t.IsUsed, true).SetProperty(t => t.UsedAt, usedAt)) == 0)
            {
                _logger.LogWarning("Pre-auth token already used");
                return null;
            }
            await _context.Entry(entity).ReloadAsync();
            return entity;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error redeeming pre-auth token");
            return null;
        }
    }

    public async Task<int> CleanupAsync(TimeSpan maxAge)
    {
        try
        {
            // Age is measured from CreatedAt, not ExpiresAt: of the tokens older than maxAge, the
            // used and the expired ones are removed, and a still-valid unused token stays. For
            // example, maxAge of 7 days removes the used or expired tokens created more than 7
            // days ago.
            var now = DateTime.UtcNow;
            var cutoff = now.Subtract(maxAge);
            var stale = await _context.PreAuthTokens
                .Where(t => t.CreatedAt < cutoff && (t.IsUsed || t.ExpiresAt < now))
                .ToListAsync();

            // Returning early skips a SaveChangesAsync call that would have nothing to write.
            if (stale.Count == 0) return 0;

            _context.PreAuthTokens.RemoveRange(stale);
            await _context.SaveChangesAsync();
            _logger.LogInformation("Cleaned up {Count} stale pre-auth tokens", stale.Count);
            return stale.Count;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error cleaning up pre-auth tokens");
            return 0;
        }
    }

    private static string GenerateToken()
    {
        var bytes = System.Security.Cryptography.RandomNumberGenerator.GetBytes(32);
        // 32 random bytes give a 43-character Base64 string once the "=" padding is trimmed. "+"
        // and "/" become "-" and "_", so the token can sit in a URL path or query without
        // escaping.
        return Convert.ToBase64String(bytes).Replace("+", "-").Replace("/", "_").TrimEnd('=');
    }
}
