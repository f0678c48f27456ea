/*
 * CRUD plus study material lookups by module, title, type, file URL, duration or creation time.
 */
using Models;

namespace DataLayer.Interfaces;

public interface IStudyMaterialRepository : ICrudRepository<StudyMaterial>
{
    Task<IEnumerable<StudyMaterial>> GetByModuleIdAsync(Guid moduleId);
    Task<IEnumerable<StudyMaterial>> GetByTitleAsync(string title);
    Task<IEnumerable<StudyMaterial>> GetByMaterialTypeAsync(string materialType);
    /// <summary>
    /// File URL and duration both accept null, matching the optional fields of a study material.
    /// </summary>
    Task<IEnumerable<StudyMaterial>> GetByFileUrlAsync(string? fileUrl);
    Task<IEnumerable<StudyMaterial>> GetByDurationMinutesAsync(int? durationMinutes);
    Task<IEnumerable<StudyMaterial>> GetByCreatedAtAsync(DateTime createdAt);
}
