/// <summary>
/// A lookup table row type no code reads; Levels/ElsatorColorLevel is not shipped.
/// </summary>
public class ElsatorColorLevel {
}
