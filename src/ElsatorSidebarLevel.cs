/// <summary>
/// A lookup table row type no code reads; Levels/ElsatorSidebarLevel is not shipped.
/// </summary>
public class ElsatorSidebarLevel {
}
