/// <summary>
/// A row of Levels/ElsatorBrandingLevel: what a branding level is, its default text, and whether
/// its content ships with the app.
/// </summary>
public class ElsatorBrandingLevel {
    public int branding_level_id = -1;
    public string placeholder = string.Empty;
    public bool packaged = false;
}
