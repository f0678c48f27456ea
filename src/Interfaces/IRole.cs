/*
 * Property shape of a role and the users assigned to it.
 */
using Models;

namespace DataLayer.Interfaces;

public interface IRole
{
    Guid Id { get; set; }
    string Name { get; set; }
    string? Description { get; set; }
    DateTime CreatedAt { get; set; }
    ICollection<User> Users { get; set; }
}
