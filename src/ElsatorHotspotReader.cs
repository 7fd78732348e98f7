/*
 * Plain data holder for a hotspot's settings: every field is public and starts at a fixed value,
 * so a new reader already carries a complete set of settings before anything is assigned to it.
 */
using UnityEngine;

/// <summary>
/// The plain fields of ElsatorHotspot with its defaults; fill copies them onto the model.
/// </summary>
public class ElsatorHotspotReader : ElsatorBaseReader {
    public string type = "hotspot";
    public bool use_label = false;
    public bool use_text = false;
    public string text = string.Empty;
    public int text_font = 0;
    public int text_size = 12;

    /// <summary>
    /// Thumbnail and contents paths come in pairs for icon, image and audio, and all of them start
    /// as empty strings rather than null.
    /// </summary>
    public string icon_thumbnail_path = string.Empty;
    public string icon_contents_path = string.Empty;
    public string image_thumbnail_path = string.Empty;
    public string image_contents_path = string.Empty;
    public string audio_thumbnail_path = string.Empty;
    public string audio_contents_path = string.Empty;
    public string layout = "default";
    public float image_size = 100f;

    public float offset_x = 0;
    public float offset_y = 0;
    public float offset_x_view = 0;
    public float offset_y_view = 0;

    public bool stick = false;

    public string label = string.Empty;
    public float icon_size = 100;
    public float size = 80;
}
