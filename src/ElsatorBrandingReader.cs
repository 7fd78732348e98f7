using UnityEngine;

/// <summary>
/// The plain fields of ElsatorBranding with its defaults; fill copies them onto the model.
/// </summary>
public class ElsatorBrandingReader : ElsatorBaseReader {
    public int branding_level_id = -1;
    public int template_level_id = -1;
    public string thumbnail_path = string.Empty;
    public string preview_path = string.Empty;
    public string contents_path = string.Empty;
    public string parent = string.Empty;
    public string text = string.Empty;
    public bool enable = true;
    public bool removed = false;
    public bool multiple = false;
    public int order = -1;

    public float icon_size = 100;
    public float size = 80;
}
