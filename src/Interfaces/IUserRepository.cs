/*
 * CRUD plus user lookups by user name, email, role, active flag, creation time, last login time,
 * and phone number.
 */
using Models;

namespace DataLayer.Interfaces;

public interface IUserRepository : ICrudRepository<User>
{
    /// <summary>
    /// Name and email lookups return collections, while the phone lookup returns a single user or
    /// null.
    /// </summary>
    Task<IEnumerable<User>> GetByUserNameAsync(string userName);
    Task<IEnumerable<User>> GetByEmailAsync(string email);
    Task<IEnumerable<User>> GetByRoleIdAsync(Guid roleId);
    Task<IEnumerable<User>> GetByIsActiveAsync(bool isActive);
    Task<IEnumerable<User>> GetByCreatedAtAsync(DateTime createdAt);
    Task<IEnumerable<User>> GetByLastLoginAtAsync(DateTime? lastLoginAt);
    /// <summary>Find a user by phone number</summary>
    Task<User?> GetByPhoneNumberAsync(string phoneNumber);
}
