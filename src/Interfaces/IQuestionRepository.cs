/*
 * CRUD plus question lookups by test, text, type or marks.
 */
using Models;

namespace DataLayer.Interfaces;

public interface IQuestionRepository : ICrudRepository<Question>
{
    Task<IEnumerable<Question>> GetByTestIdAsync(Guid testId);
    Task<IEnumerable<Question>> GetByQuestionTextAsync(string questionText);
    /// <summary>
    /// Question type is a plain string, so callers must pass the stored text.
    /// </summary>
    Task<IEnumerable<Question>> GetByQuestionTypeAsync(string questionType);
    Task<IEnumerable<Question>> GetByMarksAsync(int marks);
}
