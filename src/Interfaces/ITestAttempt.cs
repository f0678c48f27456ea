/*
 * Property shape of one student's attempt at a test, with an optional score and a completion flag.
 */
using Models;

namespace DataLayer.Interfaces;

public interface ITestAttempt
{
    Guid Id { get; set; }
    Guid TestId { get; set; }
    Guid StudentId { get; set; }
    DateTime AttemptDate { get; set; }
    int? Score { get; set; }
    bool IsCompleted { get; set; }
    Test Test { get; set; }
    User Student { get; set; }
}
