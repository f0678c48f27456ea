namespace Models;

/// <summary>
/// A cached analytics entry.
/// </summary>
public class AnalyticsCache
{
    public Guid Id { get; set; }
}
