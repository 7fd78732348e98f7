/// <summary>
/// A lookup table row type no code reads; Levels/ElsatorFontSizeLevel is not shipped.
/// </summary>
public class ElsatorFontSizeLevel {
}
