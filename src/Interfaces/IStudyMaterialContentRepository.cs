/*
 * CRUD plus fetching the single content record, or null, for a study material.
 */
using Models;

namespace DataLayer.Interfaces;

public interface IStudyMaterialContentRepository : ICrudRepository<StudyMaterialContent>
{
    Task<StudyMaterialContent?> GetByStudyMaterialIdAsync(Guid studyMaterialId);
}
