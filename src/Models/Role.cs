using DataLayer.Interfaces;

namespace Models;

/// <summary>
/// A role held by users.
/// </summary>
public class Role : BaseEntity, IRole
{
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public ICollection<User> Users { get; set; } = new List<User>();
}
