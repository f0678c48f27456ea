namespace Models;

/// <summary>
/// A platform configuration record.
/// </summary>
public class Settings : BaseEntity
{
    public string? PlatformName { get; set; }
    public string? InstitutionName { get; set; }
}
