/// <summary>
/// A lookup table row type no code reads; Levels/ElsatorTutorialLevel is not shipped.
/// </summary>
public class ElsatorTutorialLevel {
}
