/// <summary>
/// A lookup table row type no code reads; Levels/ElsatorAwsLevel is not shipped.
/// </summary>
public class ElsatorAwsLevel {
}
