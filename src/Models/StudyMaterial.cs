/*
 * A material within a module, with a type string, an optional file link and duration, optional
 * paged content, and the progress rows of enrolled students for it.
 */
using DataLayer.Interfaces;

namespace Models;

/// <summary>
/// A material of a module.
/// </summary>
public class StudyMaterial : BaseEntity, IStudyMaterial
{
    public Guid ModuleId { get; set; }
    public string Title { get; set; } = string.Empty;
    public string MaterialType { get; set; } = string.Empty;
    public string? FileUrl { get; set; }
    public int? DurationMinutes { get; set; }
    public Module Module { get; set; } = null!;
    public StudyMaterialContent? Content { get; set; }
    public ICollection<StudentProgress> StudentProgress { get; set; } = new List<StudentProgress>();
}
