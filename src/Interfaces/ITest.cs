/*
 * Property shape of a test inside a module, with total marks, an optional duration, its questions
 * and the attempts made on it.
 */
using Models;

namespace DataLayer.Interfaces;

public interface ITest
{
    Guid Id { get; set; }
    Guid ModuleId { get; set; }
    string Title { get; set; }
    string? Description { get; set; }
    int TotalMarks { get; set; }
    int? DurationMinutes { get; set; }
    DateTime CreatedAt { get; set; }
    Module Module { get; set; }
    ICollection<Question> Questions { get; set; }
    ICollection<TestAttempt> TestAttempts { get; set; }
}
