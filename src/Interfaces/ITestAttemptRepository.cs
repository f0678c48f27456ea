/*
 * CRUD plus attempt lookups by test, student, date, score or completion, and a single in-progress
 * attempt.
 */
using Models;

namespace DataLayer.Interfaces;

public interface ITestAttemptRepository : ICrudRepository<TestAttempt>
{
    Task<IEnumerable<TestAttempt>> GetByTestIdAsync(Guid testId);
    Task<IEnumerable<TestAttempt>> GetByStudentIdAsync(Guid studentId);
    Task<IEnumerable<TestAttempt>> GetByAttemptDateAsync(DateTime attemptDate);
    Task<IEnumerable<TestAttempt>> GetByScoreAsync(int? score);
    Task<IEnumerable<TestAttempt>> GetByIsCompletedAsync(bool isCompleted);
    /// <summary>
    /// Returns null when the student has no in-progress attempt at that test.
    /// </summary>
    Task<TestAttempt?> GetInProgressAttemptAsync(Guid studentId, Guid testId);
}
