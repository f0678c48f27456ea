/*
 * An answer option linked to one question through QuestionId, taking its id, IsActive flag and
 * timestamps from BaseEntity.
 */
using DataLayer.Interfaces;

namespace Models;

/// <summary>
/// An answer option of a question.
/// </summary>
public class Answer : BaseEntity, IAnswer
{
    public Guid QuestionId { get; set; }
    public string AnswerText { get; set; } = string.Empty;
    public bool IsCorrect { get; set; }
    public int DisplayOrder { get; set; }
    public decimal PartialCreditPercent { get; set; }
    /// <summary>
    /// The null-forgiving default only silences the nullable warning, so this stays null until it
    /// is set or loaded.
    /// </summary>
    public Question Question { get; set; } = null!;
}
