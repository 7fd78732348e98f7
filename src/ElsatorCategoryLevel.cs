/// <summary>
/// A lookup table row type no code reads; Levels/ElsatorCategoryLevel is not shipped.
/// </summary>
public class ElsatorCategoryLevel {
}
