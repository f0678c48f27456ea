/*
 * Declares CRUD operations for assessment answers without extending ICrudRepository, so
 * GetByIdAsync here is nullable. It adds lookups by attempt, by question, and by attempt combined
 * with either a question or a question type.
 */
using Models;

namespace DataLayer.Interfaces;

public interface IAssessmentAnswerRepository
{
    Task<AssessmentAnswer?> GetByIdAsync(Guid id);
    Task<IEnumerable<AssessmentAnswer>> GetAllAsync();
    Task<AssessmentAnswer> AddAsync(AssessmentAnswer entity);
    Task<AssessmentAnswer> UpdateAsync(AssessmentAnswer entity);
    Task<bool> DeleteAsync(Guid id);
    Task<IEnumerable<AssessmentAnswer>> GetByAttemptIdAsync(Guid testAttemptId);
    Task<IEnumerable<AssessmentAnswer>> GetByQuestionIdAsync(Guid questionId);
    /// <summary>
    /// Yields a single answer, or null, for one attempt and question pair.
    /// </summary>
    Task<AssessmentAnswer?> GetByAttemptAndQuestionAsync(Guid testAttemptId, Guid questionId);
    Task<IEnumerable<AssessmentAnswer>> GetByAttemptAndTypeAsync(Guid testAttemptId, string questionType);
}
