/*
 * Requests a video thumbnail saved in persistent storage. When it arrives, it is shown on the
 * target's RawImage and/or Renderer, then handed to an optional callback. onPostExecute relays
 * plugin result messages to IntentPlugin.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class VideoThumbnailRawImage : MonoBehaviour
{
    System.Action<Texture2D> action;
    public string save_path;

    public static string get_save_path(string path)
    {
        return System.IO.Path.Combine(Application.persistentDataPath, ElsatorUtils.get_icon_path(System.IO.Path.GetFileName(path)));
    }

    public void load_thumbnail(string video_path, GameObject target, System.Action<Texture2D> action = null)
    {
        // The callback sits in a single field, so a later load_thumbnail call replaces it for any
        // request still pending.
        this.action = action;
        // Kept in a public field so the saved file's location stays readable after the request is
        // made.
        save_path = get_save_path(video_path);

        IntentPlugin.get_instance().create_and_save_thumbnail(video_path, save_path, false, true, target,
            (go, texture) => { apply(go, texture); });
    }

    public void onPostExecute(string message)
    {
        IntentPlugin.get_instance().on_post_execute_thumbnail(message);
    }

    /// <summary>
    /// Sets the texture on whichever of the two components the object has; an object with neither
    /// still reaches the callback.
    /// </summary>
    void apply(GameObject go, Texture2D texture)
    {
        RawImage ri = go.GetComponent<RawImage>();
        if(ri != null)
        {
            ri.texture = texture;
        }

        if(go.GetComponent<Renderer>() != null && go.GetComponent<Renderer>().material != null)
        {
            go.GetComponent<Renderer>().material.mainTexture = texture;
        }

        if(action != null)
        {
            action(texture);
        }
    }
}
