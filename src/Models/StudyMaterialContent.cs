namespace Models;

/// <summary>
/// The content of one study material, split into pages.
/// </summary>
public class StudyMaterialContent
{
    public Guid Id { get; set; }
    public Guid StudyMaterialId { get; set; }
    public StudyMaterial StudyMaterial { get; set; } = null!;
    public ICollection<StudyMaterialPage> Pages { get; set; } = new List<StudyMaterialPage>();
}
