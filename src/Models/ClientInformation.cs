namespace Models;

/// <summary>
/// A client of the platform; clients form a tree through ParentId.
/// </summary>
public class ClientInformation : BaseEntity
{
    public string Name { get; set; } = string.Empty;
    public string ClientInformationCode { get; set; } = string.Empty;
    public string? Domain { get; set; }
    public string? SubscriptionTier { get; set; }
    public DateTime? SubscriptionEndDate { get; set; }
    public Guid? ParentId { get; set; }
    public ClientInformation? Parent { get; set; }
    public ICollection<ClientInformation> Children { get; set; } = new List<ClientInformation>();
}
