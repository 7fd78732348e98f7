using UnityEngine;

/// <summary>
/// The plain fields of ElsatorInput with its defaults; fill copies them onto the model.
/// </summary>
public class ElsatorInputReader : ElsatorBaseReader {
    public string type = "input";
    public bool use_label = true;
    public string icon_thumbnail_path = string.Empty;
    public string icon_contents_path = string.Empty;
    public float icon_size = 100f;
    public float size = 80f;
    public string input_type = "button";
    public bool icon_streaming = false;

    public float offset_x = 0;
    public float offset_y = 0;
    public float offset_x_view = 0;
    public float offset_y_view = 0;

    public int input_count = 0;
    public int input_default = 0;
    public int input_target = 0;

    public string label = string.Empty;
}
