/// <summary>
/// A row of Levels/ElsatorTemplateLevel: the scene a branding of this template opens.
/// </summary>
public class ElsatorTemplateLevel {
    public int template_level_id = -1;
    public string scene_name = string.Empty;
}
