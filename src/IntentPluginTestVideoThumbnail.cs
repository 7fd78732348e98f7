/*
 * Lists the .mp4 files and subdirectories held by a file_finder as GUI buttons. Picking a
 * directory runs the search again there. Picking a file asks IntentPlugin to make a PNG thumbnail
 * in persistent storage. When the thumbnail arrives, it is put on this object's renderer and the
 * saved file is uploaded under a date/device/name key.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class IntentPluginTestVideoThumbnail : MonoBehaviour
{
    private file_finder finder;

    private void Start()
    {
        finder = new file_finder("*.mp4");
    }

    void OnGUI()
    {
        foreach (string file in finder.files)
        {
            if (GUILayout.Button(Path.GetFileName(file), GUILayout.Height(50)))
            {
                // The thumbnail keeps the video's file name with .mp4 swapped for .png, so
                // clip.mp4 becomes persistentDataPath/clip.png.
                string save_path = Path.Combine(Application.persistentDataPath, Path.GetFileName(file).Replace(".mp4", ".png"));
                IntentPlugin.get_instance().create_and_save_thumbnail(file, save_path, false, true, gameObject,
                    (go, texture) =>
                    {
                        go.GetComponent<Renderer>().material.mainTexture = texture;

                        // Upload key has the form safe-date/device-id/thumbnail-name.
                        string key = Path.Combine(
                            Path.Combine(DateUtils.to_safe_date_string(DateTime.UtcNow), SystemInfo.deviceUniqueIdentifier), Path.GetFileName(save_path));

                        AWSUtils.get_instance().upload(save_path, key);
                    });
            }
        }

        foreach(string dir in finder.directories)
        {
            if (GUILayout.Button(Path.GetFileName(dir), GUILayout.Height(50)))
            {
                // OnGUI reads finder's lists on every pass, so the next pass shows the chosen
                // directory's contents.
                finder.find(dir, false);
            }
        }
    }

    public void onPostExecute(string message)
    {
        // Hands the raw message to the plugin's thumbnail handler before logging it.
        IntentPlugin.get_instance().on_post_execute_thumbnail(message);
        Debug.Log("onPostExecute: " + message);
    }

    IEnumerator load_texture(string url)
    {
        // Waits for the request to finish before reading its texture, so the renderer never gets a
        // half-loaded one.
        WWW www = new WWW(url);
        yield return www;
        GetComponent<Renderer>().material.mainTexture = www.texture;
    }
}
