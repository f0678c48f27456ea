/*
 * Tests the pre-auth token repository: a token is created for a user with a target path and a
 * lifetime, redeemed once, refused when expired or unknown, and cleaned up by age. Redemption
 * often goes through a repository over NewContext, so the check reads the database rather than
 * entities already tracked by Context.
 */
using DataLayer.Services;

namespace DataLayer.Tests;

public class PreAuthTokenRepositoryTests : TestDb
{
    private PreAuthTokenRepository Tokens => new(Context, Log<PreAuthTokenRepository>());

    [Fact]
    public async Task Creates_a_url_safe_token_that_redeems_once_with_its_user()
    {
        var user = await AddUserAsync();
        var created = await Tokens.CreateAsync(user.Id, Guid.NewGuid(), "/courses", "welcome", TimeSpan.FromHours(1));

        // The token is exactly 43 characters drawn from the URL-safe base64 alphabet, with no
        // padding.
        Assert.Matches("^[A-Za-z0-9_-]{43}$", created.Token);
        // The one-hour expiry is checked with a minute of slack on each side, to allow for time
        // passing between creation and the assertion.
        Assert.InRange(created.ExpiresAt, DateTime.UtcNow.AddMinutes(59), DateTime.UtcNow.AddMinutes(61));

        var redeemed = await new PreAuthTokenRepository(NewContext(), Log<PreAuthTokenRepository>()).RedeemAsync(created.Token);
        Assert.Equal(user.UserName, redeemed!.User.UserName);
        Assert.Equal("/courses", redeemed.TargetPath);
        // A second redemption through yet another fresh context is refused, so the use is recorded
        // in the database and not only on a tracked entity.
        Assert.Null(await new PreAuthTokenRepository(NewContext(), Log<PreAuthTokenRepository>()).RedeemAsync(created.Token));
        // Context still holds the token as unused, as a second request that read it at the same moment does.
        Assert.Null(await Tokens.RedeemAsync(created.Token));
    }

    [Fact]
    public async Task Refuses_an_expired_or_unknown_token()
    {
        var user = await AddUserAsync();
        // A negative lifetime gives an expiry that is already past; null! passes null as the
        // fourth argument, and creation accepts it here.
        var expired = await Tokens.CreateAsync(user.Id, Guid.NewGuid(), "/", null!, TimeSpan.FromMinutes(-1));

        Assert.Null(await Tokens.RedeemAsync(expired.Token));
        Assert.Null(await Tokens.RedeemAsync("no-such-token"));
    }

    [Fact]
    public async Task Cleans_up_the_used_and_expired_tokens_older_than_the_age_given_and_keeps_valid_ones()
    {
        var user = await AddUserAsync();
        var used = await Tokens.CreateAsync(user.Id, Guid.NewGuid(), "/", "used", TimeSpan.FromDays(30));
        var expired = await Tokens.CreateAsync(user.Id, Guid.NewGuid(), "/", "expired", TimeSpan.FromDays(-1));
        var valid = await Tokens.CreateAsync(user.Id, Guid.NewGuid(), "/", "valid", TimeSpan.FromDays(30));
        var fresh = await Tokens.CreateAsync(user.Id, Guid.NewGuid(), "/", "fresh", TimeSpan.FromDays(30));
        Assert.NotNull(await Tokens.RedeemAsync(used.Token));
        // CreatedAt is backdated on tracked entities and saved through Context: used and valid
        // become 8 days old, expired 20. With a 7-day age, cleanup removes used, which is
        // redeemed, and expired. It keeps valid, which is old but unused and unexpired, and fresh,
        // so the first run returns 2 and a repeat returns 0.
        used.CreatedAt = valid.CreatedAt = DateTime.UtcNow.AddDays(-8);
        expired.CreatedAt = DateTime.UtcNow.AddDays(-20);
        await Context.SaveChangesAsync();

        Assert.Equal(2, await Tokens.CleanupAsync(TimeSpan.FromDays(7)));
        Assert.Equal(0, await Tokens.CleanupAsync(TimeSpan.FromDays(7)));
        Assert.NotNull(await new PreAuthTokenRepository(NewContext(), Log<PreAuthTokenRepository>()).RedeemAsync(valid.Token));
        Assert.NotNull(await new PreAuthTokenRepository(NewContext(), Log<PreAuthTokenRepository>()).RedeemAsync(fresh.Token));
    }
}
