/*
 * CRUD plus test lookups by module, title, description, total marks, duration or creation time.
 */
using Models;

namespace DataLayer.Interfaces;

public interface ITestRepository : ICrudRepository<Test>
{
    Task<IEnumerable<Test>> GetByModuleIdAsync(Guid moduleId);
    Task<IEnumerable<Test>> GetByTitleAsync(string title);
    Task<IEnumerable<Test>> GetByDescriptionAsync(string description);
    Task<IEnumerable<Test>> GetByTotalMarksAsync(int totalMarks);
    /// <summary>
    /// Accepts null, since a test's duration is optional.
    /// </summary>
    Task<IEnumerable<Test>> GetByDurationMinutesAsync(int? durationMinutes);
    Task<IEnumerable<Test>> GetByCreatedAtAsync(DateTime createdAt);
}
