/*
 * A question of one test with its text, a type string and whole-number marks, plus its answer
 * options.
 */
using DataLayer.Interfaces;

namespace Models;

/// <summary>
/// A question of a test.
/// </summary>
public class Question : BaseEntity, IQuestion
{
    public Guid TestId { get; set; }
    public string QuestionText { get; set; } = string.Empty;
    public string QuestionType { get; set; } = string.Empty;
    public int Marks { get; set; }
    public Test Test { get; set; } = null!;
    public ICollection<Answer> Answers { get; set; } = new List<Answer>();
}
