/*
 * CRUD plus profile lookups by first name, last name, bio or profile image URL.
 */
using Models;

namespace DataLayer.Interfaces;

public interface IUserProfileRepository : ICrudRepository<UserProfile>
{
    Task<IEnumerable<UserProfile>> GetByFirstNameAsync(string firstName);
    Task<IEnumerable<UserProfile>> GetByLastNameAsync(string lastName);
    Task<IEnumerable<UserProfile>> GetByBioAsync(string bio);
    /// <summary>
    /// Accepts null for profiles without an image URL.
    /// </summary>
    Task<IEnumerable<UserProfile>> GetByProfileImageUrlAsync(string? profileImageUrl);
}
