/// <summary>
/// A lookup table row type no code reads; Levels/ElsatorLinkLevel is not shipped.
/// </summary>
public class ElsatorLinkLevel {
}
