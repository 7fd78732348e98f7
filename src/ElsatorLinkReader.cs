using UnityEngine;

/// <summary>
/// The plain fields of ElsatorLink with its defaults; fill copies them onto the model.
/// </summary>
public class ElsatorLinkReader : ElsatorBaseReader {
    public string type = "link";
    public string icon_thumbnail_path = string.Empty;
    public string icon_contents_path = string.Empty;
    public float offset_x = 0.0f;
    public float offset_y = 0.0f;
    public float offset_x_view = 0.0f;
    public float offset_y_view = 0.0f;
    public bool icon_streaming = false;
    public int label_size = 20;
    public bool label_override = false;

    public string label = string.Empty;
    public float icon_size = 100;
    public float size = 80;
}
