using Models;

namespace DataLayer.Interfaces;

/// <summary>
/// Content is split into pages looked up by content id.
/// </summary>
public interface IStudyMaterialPageRepository : ICrudRepository<StudyMaterialPage>
{
    /// <summary>
    /// Gets all pages for a specific content
    /// </summary>
    Task<IEnumerable<StudyMaterialPage>> GetByContentIdAsync(Guid studyMaterialContentId);
}
