/*
 * Persists the answers recorded during a test attempt through OnlineEducationContext and looks
 * them up by attempt, question and question type. Writes stamp the audit times, save at once and
 * rethrow failures after logging them; reads are untracked and swallow failures, returning null or
 * an empty list. IsActive acts as a soft-delete flag, but only the attempt and question queries
 * filter on it, so GetByIdAsync and GetAllAsync also return deactivated rows.
 */
using DataLayer.Interfaces;
using Microsoft.Extensions.Logging;
using Models;
using Microsoft.EntityFrameworkCore;

namespace DataLayer.Services;

public class AssessmentAnswerRepository : IAssessmentAnswerRepository
{
    private readonly OnlineEducationContext _context;
    private readonly ILogger<AssessmentAnswerRepository> _logger;

    public AssessmentAnswerRepository(
        OnlineEducationContext context,
        ILogger<AssessmentAnswerRepository> logger)
    {
        _context = context;
        _logger = logger;
    }

    public async Task<AssessmentAnswer?> GetByIdAsync(Guid id)
    {
        try
        {
            // No IsActive filter here, so an answer deleted through DeleteAsync is still returned
            // by its id.
            return await _context.AssessmentAnswers
                .Where(a => a.Id == id)
                .AsNoTrackingWithIdentityResolution()
                .FirstOrDefaultAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetByIdAsync for Id: {Id}", id);
            return null;
        }
    }
    public async Task<IEnumerable<AssessmentAnswer>> GetAllAsync()
    {
        try
        {
            // Returns every row, active or not, in whatever order the database gives, because no
            // OrderBy is applied.
            return await _context.AssessmentAnswers
                .AsNoTrackingWithIdentityResolution()
                .ToListAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetAllAsync");
            return Enumerable.Empty<AssessmentAnswer>();
        }
    }

    public async Task<AssessmentAnswer> AddAsync(AssessmentAnswer entity)
    {
        try
        {
            // Both stamps come from the UTC clock and overwrite any values the caller set.
            entity.CreatedAt = DateTime.UtcNow;
            entity.UpdatedAt = DateTime.UtcNow;

            _context.AssessmentAnswers.Add(entity);
            await _context.SaveChangesAsync();

            _logger.LogInformation("AssessmentAnswer created with ID: {Id}", entity.Id);
            return entity;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in AddAsync");
            throw;
        }
    }

    public async Task<AssessmentAnswer> UpdateAsync(AssessmentAnswer entity)
    {
        try
        {
            // Update marks all columns modified on the detached object, so the caller must pass a
            // fully populated entity; CreatedAt and IsActive are written back as they arrive.
            entity.UpdatedAt = DateTime.UtcNow;

            _context.AssessmentAnswers.Update(entity);
            await _context.SaveChangesAsync();

            _logger.LogInformation("AssessmentAnswer updated with ID: {Id}", entity.Id);
            return entity;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in UpdateAsync for Id: {Id}", entity.Id);
            throw;
        }
    }

    public async Task<bool> DeleteAsync(Guid id)
    {
        try
        {
            // The lookup ignores IsActive, so an already deleted row is found and deactivated
            // again, and the method returns true.
            var entity = await _context.AssessmentAnswers.FirstOrDefaultAsync(a => a.Id == id);
            if (entity == null)
            {
                _logger.LogWarning("Cannot delete — entity not found with ID: {Id}", id);
                return false;
            }

            // Soft delete using the base entity flag
            entity.IsActive = false;
            entity.UpdatedAt = DateTime.UtcNow;

            // The entity is already tracked from the lookup above; Update here marks every column
            // modified rather than only IsActive and UpdatedAt.
            _context.AssessmentAnswers.Update(entity);
            await _context.SaveChangesAsync();

            _logger.LogInformation("AssessmentAnswer soft-deleted with ID: {Id}", id);
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in DeleteAsync for Id: {Id}", id);
            // A missing row and a failed save both return false, so callers can only tell them
            // apart from the log.
            return false;
        }
    }

    // Domain-specific query methods

    public async Task<IEnumerable<AssessmentAnswer>> GetByAttemptIdAsync(Guid testAttemptId)
    {
        try
        {
            // No ordering is applied, so an attempt's answers come back in database order.
            return await _context.AssessmentAnswers
                .Where(a => a.TestAttemptId == testAttemptId && a.IsActive)
                .AsNoTrackingWithIdentityResolution()
                .ToListAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetByAttemptIdAsync for TestAttemptId: {Id}", testAttemptId);
            return Enumerable.Empty<AssessmentAnswer>();
        }
    }

    public async Task<IEnumerable<AssessmentAnswer>> GetByQuestionIdAsync(Guid questionId)
    {
        try
        {
            return await _context.AssessmentAnswers
                .Where(a => a.QuestionId == questionId && a.IsActive)
                .AsNoTrackingWithIdentityResolution()
                .ToListAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetByQuestionIdAsync for QuestionId: {Id}", questionId);
            return Enumerable.Empty<AssessmentAnswer>();
        }
    }

    public async Task<AssessmentAnswer?> GetByAttemptAndQuestionAsync(Guid testAttemptId, Guid questionId)
    {
        try
        {
            // Expects at most one active answer per attempt and question; if more exist,
            // FirstOrDefaultAsync returns one of them with no defined order.
            return await _context.AssessmentAnswers
                .Where(a => a.TestAttemptId == testAttemptId && a.QuestionId == questionId && a.IsActive)
                .AsNoTrackingWithIdentityResolution()
                .FirstOrDefaultAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetByAttemptAndQuestionAsync");
            return null;
        }
    }

    public async Task<IEnumerable<AssessmentAnswer>> GetByAttemptAndTypeAsync(Guid testAttemptId, string questionType)
    {
        try
        {
            // Filters on the QuestionType stored on the answer row itself, not on the linked
            // question.
            return await _context.AssessmentAnswers
                .Where(a => a.TestAttemptId == testAttemptId && a.QuestionType == questionType && a.IsActive)
                .AsNoTrackingWithIdentityResolution()
                .ToListAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetByAttemptAndTypeAsync for type: {Type}", questionType);
            return Enumerable.Empty<AssessmentAnswer>();
        }
    }
}
