/*
 * Property shape of an answer option tied to one question through QuestionId.
 */
using Models;

namespace DataLayer.Interfaces;

public interface IAnswer
{
    Guid Id { get; set; }
    Guid QuestionId { get; set; }
    string AnswerText { get; set; }
    bool IsCorrect { get; set; }
    Question Question { get; set; }
}
