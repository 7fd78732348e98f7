/// <summary>
/// A lookup table row type no code reads; Levels/ElsatorFontLevel is not shipped.
/// </summary>
public class ElsatorFontLevel {
}
