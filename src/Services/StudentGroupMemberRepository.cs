/*
 * Reads and writes StudentGroupMember rows through the injected context, logging before and after
 * most operations and handing whole entities to LoggingHelper for add, update, delete and
 * successful id lookups. Each query or save method catches any exception, logs it and returns a
 * neutral value instead of rethrowing: null for single lookups, add and update, an empty sequence
 * for lists, false for delete and 0 for the count. A caller therefore gets the same result for a
 * failure as for a missing row or an empty group. Read queries are no-tracking, so UpdateAsync
 * works with detached entities and re-attaches them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using DataLayer.Interfaces;
using DataLayer.Utilities;
using Models;

namespace DataLayer.Services
{
    public class StudentGroupMemberRepository : IStudentGroupMemberRepository
    {
        /// <summary>
        /// Only AddAsync, UpdateAsync and DeleteAsync leave entities tracked here, because every
        /// read query opts out of tracking.
        /// </summary>
        private readonly OnlineEducationContext _context;
        private readonly ILogger<StudentGroupMemberRepository> _logger;

        public StudentGroupMemberRepository(OnlineEducationContext context, ILogger<StudentGroupMemberRepository> logger)
        {
            _context = context;
            _logger = logger;
        }

        /// <summary>
        /// Only a hit is logged in full through LoggingHelper, while a miss logs a warning. Both a
        /// miss and a query error return null.
        /// </summary>
        public async Task<StudentGroupMember?> GetByIdAsync(Guid id)
        {
            try
            {
                _logger.LogInformation("Retrieving student group member by ID: {MemberId}", id);

                var member = await _context.StudentGroupMembers
                    .Where(sgm => sgm.Id == id)
                    .AsNoTrackingWithIdentityResolution()
                    .FirstOrDefaultAsync();

                if (member != null)
                {
                    LoggingHelper.LogInformationWithObject(_logger, 
                        "Student group member retrieved successfully", "StudentGroupMember", member);
                }
                else
                {
                    _logger.LogWarning("Student group member not found with ID: {MemberId}", id);
                }

                return member;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByIdAsync for MemberId: {MemberId}", id);
                return null;
            }
        }

        /// <summary>
        /// Loads the whole table with no filter or ordering, so row order is whatever the database
        /// returns. Count() on the list reads its stored count without enumerating again.
        /// </summary>
        public async Task<IEnumerable<StudentGroupMember>> GetAllAsync()
        {
            try
            {
                _logger.LogInformation("Retrieving all student group members");

                var members = await _context.StudentGroupMembers
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();

                _logger.LogInformation("Retrieved {Count} student group members", members.Count());

                return members;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetAllAsync");
                return Enumerable.Empty<StudentGroupMember>();
            }
        }

        /// <summary>
        /// The entity is logged before Add, when its Id may not be set yet. The log after
        /// SaveChangesAsync shows the key assigned during Add or the save. Any failure, such as a
        /// constraint error from the save, returns null.
        /// </summary>
        public async Task<StudentGroupMember?> AddAsync(StudentGroupMember entity)
        {
            try
            {
                LoggingHelper.LogInformationWithObject(_logger, 
                    "Adding new student group member", "StudentGroupMember", entity);

                _context.StudentGroupMembers.Add(entity);
                await _context.SaveChangesAsync();

                _logger.LogInformation("Student group member added successfully with ID: {MemberId}", entity.Id);

                return entity;
            }
            catch (Exception ex)
            {
                LoggingHelper.LogErrorWithObject(_logger, ex, "Error in AddAsync", 
                    "StudentGroupMember", entity);
                return null;
            }
        }

        /// <summary>
        /// Update marks the entity and its reachable graph as modified, so every column is
        /// overwritten with the caller's values. Unlike the Settings repository, no timestamp is
        /// set here. A failed save returns null.
        /// </summary>
        public async Task<StudentGroupMember?> UpdateAsync(StudentGroupMember entity)
        {
            try
            {
                LoggingHelper.LogInformationWithObject(_logger, 
                    "Updating student group member", "StudentGroupMember", entity);

                _context.StudentGroupMembers.Update(entity);
                await _context.SaveChangesAsync();

                _logger.LogInformation("Student group member updated successfully with ID: {MemberId}", entity.Id);

                return entity;
            }
            catch (Exception ex)
            {
                LoggingHelper.LogErrorWithObject(_logger, ex, "Error in UpdateAsync", 
                    "StudentGroupMember", entity);
                return null;
            }
        }

        /// <summary>
        /// This lookup keeps tracking on, so Remove can mark the loaded row deleted. A missing id
        /// returns false, and so does a database error caught below.
        /// </summary>
        public async Task<bool> DeleteAsync(Guid id)
        {
            try
            {
                _logger.LogInformation("Attempting to delete student group member with ID: {MemberId}", id);

                var member = await _context.StudentGroupMembers
                    .FirstOrDefaultAsync(sgm => sgm.Id == id);

                if (member == null)
                {
                    _logger.LogWarning("Cannot delete - Student group member not found with ID: {MemberId}", id);
                    return false;
                }

                LoggingHelper.LogInformationWithObject(_logger, 
                    "Deleting student group member", "StudentGroupMember", member);

                _context.StudentGroupMembers.Remove(member);
                await _context.SaveChangesAsync();

                _logger.LogInformation("Student group member deleted successfully with ID: {MemberId}", id);

                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in DeleteAsync for MemberId: {MemberId}", id);
                return false;
            }
        }

        /// <summary>
        /// Returns every membership row for the group regardless of Status or IsActive.
        /// GetPendingMembersAsync and GetActiveMembersAsync narrow this same filter.
        /// </summary>
        public async Task<IEnumerable<StudentGroupMember>> GetByStudentGroupIdAsync(Guid studentGroupId)
        {
            try
            {
                _logger.LogInformation("Retrieving members by student group ID: {StudentGroupId}", studentGroupId);

                var members = await _context.StudentGroupMembers
                    .Where(sgm => sgm.StudentGroupId == studentGroupId)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();

                _logger.LogInformation("Found {Count} members for student group ID: {StudentGroupId}", 
                    members.Count(), studentGroupId);

                return members;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByStudentGroupIdAsync for StudentGroupId: {StudentGroupId}", studentGroupId);
                return Enumerable.Empty<StudentGroupMember>();
            }
        }

        /// <summary>
        /// This is the same query keyed by StudentId instead, so it lists the student's memberships
        /// across all groups in any status.
        /// </summary>
        public async Task<IEnumerable<StudentGroupMember>> GetByStudentIdAsync(Guid studentId)
        {
            try
            {
                _logger.LogInformation("Retrieving group memberships by student ID: {StudentId}", studentId);

                var members = await _context.StudentGroupMembers
                    .Where(sgm => sgm.StudentId == studentId)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();

                _logger.LogInformation("Found {Count} group memberships for student ID: {StudentId}", 
                    members.Count(), studentId);

                return members;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByStudentIdAsync for StudentId: {StudentId}", studentId);
                return Enumerable.Empty<StudentGroupMember>();
            }
        }

        /// <summary>
        /// Status is compared by plain equality in the query. The same column is matched against
        /// the literals "Pending" and "Active" further down, so callers should pass the stored
        /// spelling.
        /// </summary>
        public async Task<IEnumerable<StudentGroupMember>> GetByStatusAsync(string status)
        {
            try
            {
                _logger.LogInformation("Retrieving members by status: {Status}", status);

                var members = await _context.StudentGroupMembers
                    .Where(sgm => sgm.Status == status)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();

                _logger.LogInformation("Found {Count} members with status: {Status}", 
                    members.Count(), status);

                return members;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByStatusAsync for Status: {Status}", status);
                return Enumerable.Empty<StudentGroupMember>();
            }
        }

        /// <summary>
        /// EF translates equality with a null parameter into an IS NULL check, so a null role
        /// returns the rows whose Role is null.
        /// </summary>
        public async Task<IEnumerable<StudentGroupMember>> GetByRoleAsync(string role)
        {
            try
            {
                _logger.LogInformation("Retrieving members by role: {Role}", role);

                var members = await _context.StudentGroupMembers
                    .Where(sgm => sgm.Role == role)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();

                _logger.LogInformation("Found {Count} members with role: {Role}", 
                    members.Count(), role);

                return members;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByRoleAsync for Role: {Role}", role);
                return Enumerable.Empty<StudentGroupMember>();
            }
        }

        /// <summary>
        /// Both ids must match. If more than one row exists for the pair, FirstOrDefaultAsync
        /// without an ordering returns whichever the database yields first.
        /// </summary>
        public async Task<StudentGroupMember?> GetByGroupAndStudentAsync(Guid studentGroupId, Guid studentId)
        {
            try
            {
                _logger.LogInformation("Retrieving member by group ID: {StudentGroupId} and student ID: {StudentId}", 
                    studentGroupId, studentId);

                var member = await _context.StudentGroupMembers
                    .Where(sgm => sgm.StudentGroupId == studentGroupId && sgm.StudentId == studentId)
                    .AsNoTrackingWithIdentityResolution()
                    .FirstOrDefaultAsync();

                if (member != null)
                {
                    _logger.LogInformation("Member found for group ID: {StudentGroupId} and student ID: {StudentId}", 
                        studentGroupId, studentId);
                }
                else
                {
                    _logger.LogWarning("Member not found for group ID: {StudentGroupId} and student ID: {StudentId}", 
                        studentGroupId, studentId);
                }

                return member;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByGroupAndStudentAsync for StudentGroupId: {StudentGroupId}, StudentId: {StudentId}", 
                    studentGroupId, studentId);
                return null;
            }
        }

        /// <summary>
        /// Status must equal the literal "Pending". IsActive is not checked here, unlike in
        /// GetActiveMembersAsync.
        /// </summary>
        public async Task<IEnumerable<StudentGroupMember>> GetPendingMembersAsync(Guid studentGroupId)
        {
            try
            {
                _logger.LogInformation("Retrieving pending members for student group ID: {StudentGroupId}", studentGroupId);

                var members = await _context.StudentGroupMembers
                    .Where(sgm => sgm.StudentGroupId == studentGroupId && sgm.Status == "Pending")
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();

                _logger.LogInformation("Found {Count} pending members for student group ID: {StudentGroupId}", 
                    members.Count(), studentGroupId);

                return members;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetPendingMembersAsync for StudentGroupId: {StudentGroupId}", studentGroupId);
                return Enumerable.Empty<StudentGroupMember>();
            }
        }

        /// <summary>
        /// Both conditions are required. A row with Status "Active" but IsActive false is left out,
        /// so this can return fewer rows than GetByStatusAsync("Active") would for the same group.
        /// </summary>
        public async Task<IEnumerable<StudentGroupMember>> GetActiveMembersAsync(Guid studentGroupId)
        {
            try
            {
                _logger.LogInformation("Retrieving active members for student group ID: {StudentGroupId}", studentGroupId);

                var members = await _context.StudentGroupMembers
                    .Where(sgm => sgm.StudentGroupId == studentGroupId && sgm.Status == "Active" && sgm.IsActive)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();

                _logger.LogInformation("Found {Count} active members for student group ID: {StudentGroupId}", 
                    members.Count(), studentGroupId);

                return members;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetActiveMembersAsync for StudentGroupId: {StudentGroupId}", studentGroupId);
                return Enumerable.Empty<StudentGroupMember>();
            }
        }

        /// <summary>
        /// Counts members of the group in every status, so it matches the number of rows from
        /// GetByStudentGroupIdAsync, not from GetActiveMembersAsync.
        /// </summary>
        public async Task<int> GetMemberCountAsync(Guid studentGroupId)
        {
            try
            {
                _logger.LogInformation("Getting member count for student group ID: {StudentGroupId}", studentGroupId);

                // The count runs in the database without loading any rows.
                var count = await _context.StudentGroupMembers
                    .Where(sgm => sgm.StudentGroupId == studentGroupId)
                    .CountAsync();

                _logger.LogInformation("Found {Count} members for student group ID: {StudentGroupId}", 
                    count, studentGroupId);

                return count;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetMemberCountAsync for StudentGroupId: {StudentGroupId}", studentGroupId);
                // A failed query returns 0, which looks the same as a group with no members.
                return 0;
            }
        }
    }
}
