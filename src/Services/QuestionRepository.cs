/*
 * Reads and writes Question rows through the shared OnlineEducationContext. Every data method
 * catches its own exceptions, logs them and returns null, an empty sequence or false instead of
 * throwing. Queries run without change tracking, so the questions they return are detached. Only
 * GetAllAsync filters on IsActive, so the lookups by id, test, text, type and marks also return
 * questions that DeleteAsync has deactivated. Each write method calls SaveChangesAsync itself, so
 * the methods need no particular call order.
 */
using DataLayer.Interfaces;
using DataLayer.Utilities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Models;

namespace DataLayer.Services;

public class QuestionRepository : IQuestionRepository, ICrudRepository<Question>
{
    private readonly OnlineEducationContext _context;
    private readonly ILogger<QuestionRepository> _logger;

    public QuestionRepository(OnlineEducationContext context, ILogger<QuestionRepository> logger)
    {
        _context = context;
        _logger = logger;
    }

    /// <summary>
    /// Returns the same rows as GetByTestIdAsync: every question with the given TestId, active or
    /// not. On a database error it returns an empty sequence, so an empty result does not by itself
    /// mean the test has no questions.
    /// </summary>
    public async Task<IEnumerable<Question>> GetQuestionsByTestId(Guid testId)
    {
        try
        {
            _logger.LogInformation("Retrieving questions by test ID: {TestId}", testId);
            
            // AsNoTrackingWithIdentityResolution leaves the results untracked, while a row that
            // appears more than once in the result still maps to a single instance.
            var results = await _context.Questions
                .AsNoTrackingWithIdentityResolution()
                .Where(q => q.TestId == testId)
                .ToListAsync();
                
            _logger.LogInformation("Found {Count} questions for test ID: {TestId}", results.Count(), testId);
            
            return results;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetQuestionsByTestId for TestId: {TestId}", testId);
            return Enumerable.Empty<Question>();
        }
    }

    /// <summary>
    /// Null means either that no row has this id or that an exception was caught; only the log
    /// tells which. A row is returned even when its IsActive is false.
    /// </summary>
    public async Task<Question> GetByIdAsync(Guid id)
    {
        try
        {
            _logger.LogInformation("Retrieving question by ID: {QuestionId}", id);
            
            var result = await _context.Questions
                .AsNoTrackingWithIdentityResolution()
                .Where(q => q.Id == id)
                .FirstOrDefaultAsync();
                
            if (result != null)
                _logger.LogInformationWithObject("Question retrieved successfully", "Question", result);
            else
                _logger.LogWarning("Question not found with ID: {QuestionId}", id);
                
            return result;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetByIdAsync for QuestionId: {QuestionId}", id);
            return null;
        }
    }

    /// <summary>
    /// Unlike the other readers, this one returns only active questions, so a question soft-deleted
    /// by DeleteAsync disappears here but is still found by GetByIdAsync.
    /// </summary>
    public async Task<IEnumerable<Question>> GetAllAsync()
    {
        try
        {
            _logger.LogInformation("Retrieving all questions");
            
            var results = await _context.Questions
                .AsNoTrackingWithIdentityResolution()
                .Where(x => x.IsActive)
                .ToListAsync();
                
            _logger.LogInformation("Retrieved {Count} questions", results.Count());
            
            return results;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetAllAsync");
            return Enumerable.Empty<Question>();
        }
    }

    /// <summary>
    /// Returns the instance the caller passed in once the insert is saved, or null when saving
    /// throws.
    /// </summary>
    public async Task<Question> AddAsync(Question entity)
    {
        try
        {
            _logger.LogInformationWithObject("Adding new question", "Question", entity);
            
            _context.Questions.Add(entity);
            await _context.SaveChangesAsync();
            
            _logger.LogInformation("Question added successfully with ID: {QuestionId}, Type: {QuestionType}", entity.Id, entity.QuestionType);
            
            return entity;
        }
        catch (Exception ex)
        {
            _logger.LogErrorWithObject(ex, "Error in AddAsync", "Question", entity);
            return null;
        }
    }

    /// <summary>
    /// Update attaches the entity and marks every property modified, so the whole row is
    /// overwritten with the caller's values, including any left at their defaults. If this context
    /// already tracks a different instance with the same key, Update throws and the method returns
    /// null.
    /// </summary>
    public async Task<Question> UpdateAsync(Question entity)
    {
        try
        {
            _logger.LogInformationWithObject("Updating question", "Question", entity);
            
            _context.Questions.Update(entity);
            await _context.SaveChangesAsync();
            
            _logger.LogInformation("Question updated successfully with ID: {QuestionId}", entity.Id);
            
            return entity;
        }
        catch (Exception ex)
        {
            _logger.LogErrorWithObject(ex, "Error in UpdateAsync", "Question", entity);
            return null;
        }
    }

    /// <summary>
    /// Soft delete: the row stays in the table with IsActive false, so only GetAllAsync stops
    /// returning it. The method returns false both when no row has this id and when saving fails.
    /// </summary>
    public async Task<bool> DeleteAsync(Guid id)
    {
        try
        {
            _logger.LogInformation("Attempting to soft delete question with ID: {QuestionId}", id);
            
            var question = await _context.Questions.FirstOrDefaultAsync(q => q.Id == id);
            if (question == null)
            {
                _logger.LogWarning("Cannot delete - Question not found with ID: {QuestionId}", id);
                return false;
            }

            _logger.LogInformationWithObject("Soft deleting question (setting IsActive = false)", "Question", question);
            
            // UpdatedAt is set by hand here. The following Update call marks every column
            // modified, not just these two.
            question.IsActive = false;
            question.UpdatedAt = DateTime.UtcNow;
            _context.Questions.Update(question);
            
            await _context.SaveChangesAsync();
            
            _logger.LogInformation("Question soft deleted successfully with ID: {QuestionId}", id);
            
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in DeleteAsync for QuestionId: {QuestionId}", id);
            return false;
        }
    }

    /// <summary>
    /// Runs the same query and gives the same result as GetQuestionsByTestId; the two differ only
    /// in the messages they log.
    /// </summary>
    public async Task<IEnumerable<Question>> GetByTestIdAsync(Guid testId)
    {
        try
        {
            _logger.LogInformation("Retrieving questions by test ID: {TestId}", testId);
            
            var results = await _context.Questions
                .AsNoTrackingWithIdentityResolution()
                .Where(q => q.TestId == testId)
                .ToListAsync();
                
            _logger.LogInformation("Found {Count} questions for test ID: {TestId}", results.Count(), testId);
            
            return results;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetByTestIdAsync for TestId: {TestId}", testId);
            return Enumerable.Empty<Question>();
        }
    }

    /// <summary>
    /// Compares the whole QuestionText for equality, not a substring, so a question is found only
    /// when the argument equals its stored text.
    /// </summary>
    public async Task<IEnumerable<Question>> GetByQuestionTextAsync(string questionText)
    {
        try
        {
            _logger.LogInformation("Retrieving questions by question text");
            
            var results = await _context.Questions
                .AsNoTrackingWithIdentityResolution()
                .Where(q => q.QuestionText == questionText)
                .ToListAsync();
                
            _logger.LogInformation("Found {Count} questions with matching text", results.Count());
            
            return results;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetByQuestionTextAsync");
            return Enumerable.Empty<Question>();
        }
    }

    /// <summary>
    /// Matches QuestionType exactly against the given string; deactivated questions are included.
    /// </summary>
    public async Task<IEnumerable<Question>> GetByQuestionTypeAsync(string questionType)
    {
        try
        {
            _logger.LogInformation("Retrieving questions by type: {QuestionType}", questionType);
            
            var results = await _context.Questions
                .AsNoTrackingWithIdentityResolution()
                .Where(q => q.QuestionType == questionType)
                .ToListAsync();
                
            _logger.LogInformation("Found {Count} questions of type: {QuestionType}", results.Count(), questionType);
            
            return results;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetByQuestionTypeAsync for type: {QuestionType}", questionType);
            return Enumerable.Empty<Question>();
        }
    }

    /// <summary>
    /// Returns questions worth exactly this many marks, with no range. For example, 5 matches a
    /// question with Marks 5 but not one with 4 or 10.
    /// </summary>
    public async Task<IEnumerable<Question>> GetByMarksAsync(int marks)
    {
        try
        {
            _logger.LogInformation("Retrieving questions by marks: {Marks}", marks);
            
            var results = await _context.Questions
                .AsNoTrackingWithIdentityResolution()
                .Where(q => q.Marks == marks)
                .ToListAsync();
                
            _logger.LogInformation("Found {Count} questions with marks: {Marks}", results.Count(), marks);
            
            return results;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in GetByMarksAsync for marks: {Marks}", marks);
            return Enumerable.Empty<Question>();
        }
    }
}
