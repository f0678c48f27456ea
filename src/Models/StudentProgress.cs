namespace Models;

/// <summary>
/// An enrolled student's progress through one study material.
/// </summary>
public class StudentProgress
{
    public Guid Id { get; set; }
    public Guid EnrollmentId { get; set; }
    public Guid StudyMaterialId { get; set; }
    public decimal ProgressPercent { get; set; }
    public Enrollment Enrollment { get; set; } = null!;
    public StudyMaterial StudyMaterial { get; set; } = null!;
}
