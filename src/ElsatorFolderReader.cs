using UnityEngine;

/// <summary>
/// The plain fields of ElsatorFolder with its defaults; fill copies them onto the model.
/// </summary>
public class ElsatorFolderReader : ElsatorBaseReader {
    public bool active = false;
    public string parent = string.Empty;
    public string label = string.Empty;
    public string text = string.Empty;
    public int order = -1;

    public string file_thumbnail_path = string.Empty;
    public string file_contents_path = string.Empty;
    public string file_preview_path = string.Empty;
    public string file_name = string.Empty;
    public string file_safe_name = string.Empty;

    public float icon_size = 100;
    public float size = 80;
}
