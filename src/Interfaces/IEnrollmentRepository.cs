/*
 * CRUD plus enrollment lookups by course, student, enrollment time, progress value or completion
 * flag.
 */
using Models;

namespace DataLayer.Interfaces;

public interface IEnrollmentRepository : ICrudRepository<Enrollment>
{
    Task<IEnumerable<Enrollment>> GetByCourseIdAsync(Guid courseId);
    Task<IEnumerable<Enrollment>> GetByStudentIdAsync(Guid studentId);
    Task<IEnumerable<Enrollment>> GetByEnrolledAtAsync(DateTime enrolledAt);
    /// <summary>
    /// Takes one decimal value rather than a range.
    /// </summary>
    Task<IEnumerable<Enrollment>> GetByProgressPercentAsync(decimal progressPercent);
    Task<IEnumerable<Enrollment>> GetByIsCompletedAsync(bool isCompleted);
}
