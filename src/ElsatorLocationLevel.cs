/// <summary>
/// A lookup table row type no code reads; Levels/ElsatorLocationLevel is not shipped.
/// </summary>
public class ElsatorLocationLevel {
}
