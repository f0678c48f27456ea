/*
 * One ordered part of a course: SequenceOrder places it, it repeats the client id alongside
 * CourseId, and it owns the module's study materials and tests.
 */
using DataLayer.Interfaces;

namespace Models;

/// <summary>
/// An ordered part of a course.
/// </summary>
public class Module : BaseEntity, IModule
{
    public Guid ClientInformationId { get; set; }
    public Guid CourseId { get; set; }
    public string Title { get; set; } = string.Empty;
    public string? Description { get; set; }
    public int SequenceOrder { get; set; }
    public Course Course { get; set; } = null!;
    public ICollection<StudyMaterial> StudyMaterials { get; set; } = new List<StudyMaterial>();
    public ICollection<Test> Tests { get; set; } = new List<Test>();
}
