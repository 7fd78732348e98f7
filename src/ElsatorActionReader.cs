/*
 * Plain holder of public fields for an action marker: its type, icon paths and streaming flag,
 * position offsets, label and title, call method with phone number or URL, and sizes. Each field
 * has a default value.
 */
using UnityEngine;

public class ElsatorActionReader : ElsatorBaseReader {
    public string type = "link";
    public string icon_thumbnail_path = string.Empty;
    public string icon_contents_path = string.Empty;
    public float offset_x = 0;
    public float offset_y = 0;
    public float offset_x_view = 0;
    public float offset_y_view = 0;
    public float offset_x_ratio = 0;
    public float offset_y_ratio = 50;
    public bool icon_streaming = false;


    public string label = string.Empty;
    public string title = string.Empty;

    public string method = "phonecall";
    public string phone_number = string.Empty;
    public string url = string.Empty;
    public float icon_size = 100;

    public float size = 80;
}
