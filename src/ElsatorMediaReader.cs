/*
 * Plain data holder for a media item's settings: every field is public and starts at a fixed
 * value, so a new reader already carries a complete set of settings before anything is assigned to
 * it.
 */
using UnityEngine;

/// <summary>
/// The plain fields of ElsatorMedia with its defaults; fill copies them onto the model.
/// </summary>
public class ElsatorMediaReader : ElsatorBaseReader {
    public string user = string.Empty;
    public string project = string.Empty;
    public string element = "image";
    public string thumbnail_path = string.Empty;
    public string contents_path = string.Empty;
    public int order = 0;
    public bool streaming = false;
    /// <summary>
    /// use_label starts true here, whereas the hotspot reader starts it false.
    /// </summary>
    public bool use_label = true;
    public string label = string.Empty;
    public string vrtype = string.Empty;
    public string geometry = "default";
    public string panoramic = "360";
    public string folder = string.Empty;

    public string audio_thumbnail_path = string.Empty;
    public string audio_contents_path = string.Empty;
    public bool audio_streaming = false;
    public bool audio_spatial = false;

    public string music_thumbnail_path = string.Empty;
    public string music_contents_path = string.Empty;
    public bool music_streaming = false;
    /// <summary>
    /// music_loop starts true and music_volume at 1, while the other audio and music flags start
    /// false.
    /// </summary>
    public bool music_loop = true;
    public bool music_spatial = false;
    public float music_volume = 1f;

    public bool enable_next = true;
    public float offset_y = 0;
    public string transition = "none";
    public bool visibile_in_home = false;
    public int timeout = 0;

    /// <summary>
    /// roll, pitch and yaw have no initializer, so they start at the float default of 0.
    /// </summary>
    public float roll;
    public float pitch;
    public float yaw;

    public float icon_size = 100;
    public float size = 80;
}
