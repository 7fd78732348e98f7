/// <summary>
/// A lookup table row type no code reads; Levels/ElsatorPlatformLevel is not shipped.
/// </summary>
public class ElsatorPlatformLevel {
}
