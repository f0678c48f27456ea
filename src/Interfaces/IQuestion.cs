/*
 * Property shape of a test question carrying its type, marks and answer options.
 */
using Models;

namespace DataLayer.Interfaces;

public interface IQuestion
{
    Guid Id { get; set; }
    Guid TestId { get; set; }
    string QuestionText { get; set; }
    string QuestionType { get; set; }
    int Marks { get; set; }
    Test Test { get; set; }
    ICollection<Answer> Answers { get; set; }
}
