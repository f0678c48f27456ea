/*
 * CRUD plus student group membership lookups by group, student, status or role, a single group and
 * student pair, pending or active members of a group, and a group's member count.
 */
using Models;

namespace DataLayer.Interfaces;

public interface IStudentGroupMemberRepository : ICrudRepository<StudentGroupMember>
{
    Task<IEnumerable<StudentGroupMember>> GetByStudentGroupIdAsync(Guid studentGroupId);
    Task<IEnumerable<StudentGroupMember>> GetByStudentIdAsync(Guid studentId);
    Task<IEnumerable<StudentGroupMember>> GetByStatusAsync(string status);
    Task<IEnumerable<StudentGroupMember>> GetByRoleAsync(string role);
    /// <summary>
    /// Returns null when the student has no membership in that group.
    /// </summary>
    Task<StudentGroupMember?> GetByGroupAndStudentAsync(Guid studentGroupId, Guid studentId);
    Task<IEnumerable<StudentGroupMember>> GetPendingMembersAsync(Guid studentGroupId);
    Task<IEnumerable<StudentGroupMember>> GetActiveMembersAsync(Guid studentGroupId);
    /// <summary>
    /// Returns a count rather than loading member rows.
    /// </summary>
    Task<int> GetMemberCountAsync(Guid studentGroupId);
}
