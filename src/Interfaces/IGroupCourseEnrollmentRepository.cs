/*
 * CRUD plus lookups of group-to-course enrollments by course, by group, by the pair, and
 * active-only by course or by group.
 */
using Models;

namespace DataLayer.Interfaces;

public interface IGroupCourseEnrollmentRepository : ICrudRepository<GroupCourseEnrollment>
{
    Task<IEnumerable<GroupCourseEnrollment>> GetByCourseIdAsync(Guid courseId);
    Task<IEnumerable<GroupCourseEnrollment>> GetByGroupIdAsync(Guid groupId);
    /// <summary>
    /// Returns a single match, or null, for one group and course pair.
    /// </summary>
    Task<GroupCourseEnrollment?> GetByGroupAndCourseAsync(Guid groupId, Guid courseId);
    Task<IEnumerable<GroupCourseEnrollment>> GetActiveByCourseIdAsync(Guid courseId);
    Task<IEnumerable<GroupCourseEnrollment>> GetActiveByGroupIdAsync(Guid groupId);
}
