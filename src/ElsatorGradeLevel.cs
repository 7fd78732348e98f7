/// <summary>
/// A lookup table row type no code reads; Levels/ElsatorGradeLevel is not shipped.
/// </summary>
public class ElsatorGradeLevel {
}
