/*
 * Property shape of a course module with its order, study materials and tests.
 */
using Models;

namespace DataLayer.Interfaces;

public interface IModule
{
    Guid Id { get; set; }
    Guid CourseId { get; set; }
    string Title { get; set; }
    string? Description { get; set; }
    int SequenceOrder { get; set; }
    DateTime CreatedAt { get; set; }
    Course Course { get; set; }
    /// <summary>
    /// Study materials and tests hang off a module rather than directly off a course.
    /// </summary>
    ICollection<StudyMaterial> StudyMaterials { get; set; }
    ICollection<Test> Tests { get; set; }
}
