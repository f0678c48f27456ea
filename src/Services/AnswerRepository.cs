/*
 * Stores and queries quiz answers through the shared OnlineEducationContext, treating IsActive as
 * a soft-delete flag that every query method filters on. Reads run without change tracking, so
 * callers get detached objects, and edits are persisted by passing them back to UpdateAsync, which
 * attaches and saves them. AddAsync and UpdateAsync stamp the audit times before saving. Every
 * method logs its failures, but the outcome differs: GetByIdAsync, AddAsync and UpdateAsync
 * rethrow, list queries return an empty sequence, and DeleteAsync returns false.
 */
using System.Linq.Expressions;
using DataLayer.Interfaces;
using Microsoft.Extensions.Logging;
using Models;
using Microsoft.EntityFrameworkCore;

namespace DataLayer.Services;

public class AnswerRepository : IAnswerRepository, ICrudRepository<Answer>
{
    private readonly OnlineEducationContext _context;
    private readonly ILogger<AnswerRepository> _logger;

    public AnswerRepository(OnlineEducationContext context, ILogger<AnswerRepository> logger)
    {
        _context = context;
        _logger = logger;
    }

    /// <summary>
    /// Gets an entity by its unique ID.
    /// Only returns IsActive == true
    /// </summary>
    public async Task<Answer?> GetByIdAsync(Guid id)
    {
        try
        {
            // A soft-deleted answer yields null here, just like an unknown id, so callers cannot
            // tell the two apart.
            return await _context.Answers
                .Where(a => a.Id == id && a.IsActive)
                .AsNoTracking()
                .FirstOrDefaultAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetByIdAsync for Answer {Id}", id);
            throw;
        }
    }

    /// <summary>
    /// Gets all active answers
    /// </summary>
    public async Task<IEnumerable<Answer>> GetAllAsync()
    {
        try
        {
            // Sorting by QuestionId then DisplayOrder keeps each question's answers together and
            // in display order, e.g. display orders 2,1 under one question come back as 1,2.
            return await _context.Answers
                .Where(a => a.IsActive)
                .OrderBy(a => a.QuestionId)
                .ThenBy(a => a.DisplayOrder)
                .AsNoTrackingWithIdentityResolution() // BEST for One-to-Many/Collections
                .ToListAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetAllAsync for Answers");
            return Enumerable.Empty<Answer>();
        }
    }

    /// <summary>
    /// Adds a new entity record to the database.
    /// Sets CreatedAt automatically.
    /// </summary>
    /// <param name="entity">The entity object to insert</param>
    public async Task<Answer> AddAsync(Answer entity)
    {
        try
        {
            // Both timestamps are set here rather than taken from the caller, so any values on the
            // incoming object are overwritten.
            entity.CreatedAt = DateTime.UtcNow;
            entity.UpdatedAt = DateTime.UtcNow;

            _context.Answers.Add(entity);
            await _context.SaveChangesAsync();

            // Logged only after SaveChangesAsync returns, so this line records an insert that
            // reached the database.
            _logger.LogInformation("Answer {Id} created for Question {QuestionId}", 
                entity.Id, entity.QuestionId);

            return entity ?? throw new InvalidOperationException("Failed to add answer");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in AddAsync for Answer");
            throw;
        }
    }

    /// <summary>
    /// Updates an existing answer's information.
    /// Automatically sets UpdatedAt.
    /// </summary>
    public async Task<Answer> UpdateAsync(Answer entity)
    {
        try
        {
            // Update attaches the detached object and marks every column modified, so fields left
            // unset on it are written too, and its CreatedAt is saved back as it arrives.
            entity.UpdatedAt = DateTime.UtcNow;

            _context.Answers.Update(entity);
            await _context.SaveChangesAsync();

            return entity ?? throw new InvalidOperationException("Failed to update answer");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in UpdateAsync for Answer {Id}", entity.Id);
            throw;
        }
    }

    /// <summary>
    /// Performs a soft delete by setting IsActive to false.
    /// </summary>
    public async Task<bool> DeleteAsync(Guid id)
    {
        try
        {
            // FindAsync checks entities the context already tracks before querying, and it ignores
            // IsActive, so deleting an already inactive answer still returns true.
            var entity = await _context.Answers.FindAsync(id);
            if (entity == null)
            {
                return false;
            }

            // The row stays in the table, and every query method in this class hides it through
            // its IsActive check.
            entity.IsActive = false;
            entity.UpdatedAt = DateTime.UtcNow;

            _context.Answers.Update(entity);
            await _context.SaveChangesAsync();

            return true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in DeleteAsync for Answer {Id}", id);
            return false;
        }
    }

    /// <summary>
    /// Gets all answers for a specific question.
    /// </summary>
    public async Task<IEnumerable<Answer>> GetByQuestionIdAsync(Guid questionId)
    {
        try
        {
            return await _context.Answers
                .Where(a => a.QuestionId == questionId && a.IsActive)
                .OrderBy(a => a.DisplayOrder)
                .AsNoTrackingWithIdentityResolution() // BEST for One-to-Many/Collections
                .ToListAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetByQuestionIdAsync for Question {QuestionId}", questionId);
            return Enumerable.Empty<Answer>();
        }
    }

    /// <summary>
    /// Gets all answers for a specific question.
    /// </summary>
    public async Task<IEnumerable<Answer>> GetByQuestionTypeAsync(Guid questionId, string questionType)
    {
        try
        {
            // Using a.Question.QuestionType in the filter becomes a join on the question, but the
            // Question navigation is not loaded into the returned answers. A type mismatch gives
            // an empty list, as does a failure.
            return await _context.Answers
                .Where(a => a.QuestionId == questionId && a.Question.QuestionType == questionType && a.IsActive)
                .OrderBy(a => a.DisplayOrder)
                .AsNoTrackingWithIdentityResolution() // BEST for One-to-Many/Collections
                .ToListAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetByQuestionTypeAsync for Question {QuestionId}", questionId);
            return Enumerable.Empty<Answer>();
        }
    }

    /// <summary>
    /// Gets the correct answer(s) for a specific question.
    /// </summary>
    public async Task<IEnumerable<Answer>> GetCorrectAnswersByQuestionIdAsync(Guid questionId)
    {
        try
        {
            // More than one row can be marked IsCorrect, so the result is a list; an empty list
            // means either no active correct answer or a failed query.
            return await _context.Answers
                .Where(a => a.QuestionId == questionId && a.IsCorrect && a.IsActive)
                .OrderBy(a => a.DisplayOrder)
                .AsNoTrackingWithIdentityResolution() // BEST for One-to-Many/Collections
                .ToListAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetCorrectAnswersByQuestionIdAsync for Question {QuestionId}", questionId);
            return Enumerable.Empty<Answer>();
        }
    }
}
