/*
 * CRUD plus calendar event lookups by user, by group and by creator.
 */
using Models;

namespace DataLayer.Interfaces;

public interface ICalendarEventRepository : ICrudRepository<CalendarEventItem>
{
    Task<IEnumerable<CalendarEventItem>> GetByUserIdAsync(Guid userId);
    Task<IEnumerable<CalendarEventItem>> GetByGroupIdAsync(Guid groupId);
    /// <summary>
    /// The caller supplies the student's group ids; this contract does not resolve group membership
    /// itself.
    /// </summary>
    Task<IEnumerable<CalendarEventItem>> GetEventsForStudentAsync(Guid userId, IEnumerable<Guid> groupIds);
    Task<IEnumerable<CalendarEventItem>> GetEventsCreatedByUserAsync(Guid userId);
}
