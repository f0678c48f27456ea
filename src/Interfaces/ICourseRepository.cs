/*
 * CRUD plus course lookups that each match one field: title, description, instructor, program
 * designer, creation time or update time.
 */
using Models;

namespace DataLayer.Interfaces;

public interface ICourseRepository : ICrudRepository<Course>
{
    Task<IEnumerable<Course>> GetByTitleAsync(string title);
    Task<IEnumerable<Course>> GetByDescriptionAsync(string description);
    Task<IEnumerable<Course>> GetByInstructorIdAsync(Guid instructorId);
    /// <summary>
    /// Accepts null, since the program designer is optional on a course.
    /// </summary>
    Task<IEnumerable<Course>> GetByProgramDesignerIdAsync(Guid? programDesignerId);
    Task<IEnumerable<Course>> GetByCreatedAtAsync(DateTime createdAt);
    Task<IEnumerable<Course>> GetByUpdatedAtAsync(DateTime? updatedAt);
}
