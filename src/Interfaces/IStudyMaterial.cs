/*
 * Property shape of a study material within a module, with its type, an optional file location and
 * an optional duration.
 */
using Models;

namespace DataLayer.Interfaces;

public interface IStudyMaterial
{
    Guid Id { get; set; }
    Guid ModuleId { get; set; }
    string Title { get; set; }
    string MaterialType { get; set; }
    string? FileUrl { get; set; }
    int? DurationMinutes { get; set; }
    DateTime CreatedAt { get; set; }
    Module Module { get; set; }
}
