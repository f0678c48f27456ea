namespace Models;

/// <summary>
/// One page of a study material's content.
/// </summary>
public class StudyMaterialPage
{
    public Guid Id { get; set; }
    public Guid StudyMaterialContentId { get; set; }
    public int PageNumber { get; set; }
    public StudyMaterialContent StudyMaterialContent { get; set; } = null!;
}
