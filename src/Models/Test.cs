/*
 * A test within a module, with total marks, an optional duration and start date, and a decimal
 * weight in percent; it owns its questions and the attempts made at it.
 */
using DataLayer.Interfaces;

namespace Models;

/// <summary>
/// A test of a module.
/// </summary>
public class Test : BaseEntity, ITest
{
    public Guid ModuleId { get; set; }
    public string Title { get; set; } = string.Empty;
    public string? Description { get; set; }
    public int TotalMarks { get; set; }
    public int? DurationMinutes { get; set; }
    public DateTime? StartDate { get; set; }
    public decimal WeightagePercent { get; set; }
    public Module Module { get; set; } = null!;
    public ICollection<Question> Questions { get; set; } = new List<Question>();
    public ICollection<TestAttempt> TestAttempts { get; set; } = new List<TestAttempt>();
}
