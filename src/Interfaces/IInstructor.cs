/*
 * Property shape tying an instructor record to a user account.
 */
using Models;

namespace DataLayer.Interfaces;

public interface IInstructor
{
    Guid Id { get; set; }
    Guid UserId { get; set; }
    User User { get; set; }
}
