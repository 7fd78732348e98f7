/// <summary>
/// A lookup table row type no code reads; Levels/ElsatorDialogLevel is not shipped.
/// </summary>
public class ElsatorDialogLevel {
}
