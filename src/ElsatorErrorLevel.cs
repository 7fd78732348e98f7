/// <summary>
/// A lookup table row type no code reads; Levels/ElsatorErrorLevel is not shipped.
/// </summary>
public class ElsatorErrorLevel {
}
