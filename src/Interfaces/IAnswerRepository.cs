/*
 * Adds answer lookups to the generic CRUD contract: by question, by question plus question type,
 * and only the correct answers of a question.
 */
using Models;

namespace DataLayer.Interfaces;

public interface IAnswerRepository : ICrudRepository<Answer>
{
    Task<IEnumerable<Answer>> GetByQuestionIdAsync(Guid questionId);
    Task<IEnumerable<Answer>> GetByQuestionTypeAsync(Guid questionId, string questionType);
    Task<IEnumerable<Answer>> GetCorrectAnswersByQuestionIdAsync(Guid questionId);
}
