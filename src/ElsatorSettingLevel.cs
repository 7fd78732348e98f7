/// <summary>
/// A lookup table row type no code reads; Levels/ElsatorSettingLevel is not shipped.
/// </summary>
public class ElsatorSettingLevel {
}
