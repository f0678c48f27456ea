/*
 * CRUD plus student group lookups by name, course, module, creator, instructor or group type, and
 * lists of public or active groups.
 */
using Models;

namespace DataLayer.Interfaces;

public interface IStudentGroupRepository : ICrudRepository<StudentGroup>
{
    Task<IEnumerable<StudentGroup>> GetByNameAsync(string name);
    Task<IEnumerable<StudentGroup>> GetByCourseIdAsync(Guid courseId);
    /// <summary>
    /// The module id here and the instructor id below are nullable, so null is an accepted filter
    /// value.
    /// </summary>
    Task<IEnumerable<StudentGroup>> GetByModuleIdAsync(Guid? moduleId);
    Task<IEnumerable<StudentGroup>> GetByCreatedByAsync(Guid createdBy);
    Task<IEnumerable<StudentGroup>> GetByInstructorIdAsync(Guid? instructorId);
    Task<IEnumerable<StudentGroup>> GetByGroupTypeAsync(string groupType);
    Task<IEnumerable<StudentGroup>> GetPublicGroupsAsync();
    Task<IEnumerable<StudentGroup>> GetActiveGroupsAsync();
}
