namespace Models;

/// <summary>
/// Members shared by the soft-deletable entities. IsActive starts true, so a row added without
/// setting it is seen by the reads that filter on it.
/// </summary>
public abstract class BaseEntity
{
    public Guid Id { get; set; }
    public bool IsActive { get; set; } = true;
    public DateTime CreatedAt { get; set; }
    public DateTime? UpdatedAt { get; set; }
}
