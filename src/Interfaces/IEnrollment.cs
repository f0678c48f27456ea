/*
 * Property shape linking one student user to one course, with progress and completion state.
 */
using Models;

namespace DataLayer.Interfaces;

public interface IEnrollment
{
    Guid Id { get; set; }
    Guid CourseId { get; set; }
    Guid StudentId { get; set; }
    DateTime EnrolledAt { get; set; }
    decimal ProgressPercent { get; set; }
    bool IsCompleted { get; set; }
    Course Course { get; set; }
    User Student { get; set; }
}
