/// <summary>
/// A lookup table row type no code reads; Levels/ElsatorFeatureLevel is not shipped.
/// </summary>
public class ElsatorFeatureLevel {
}
