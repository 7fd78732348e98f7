/*
 * Shows one wide button labelled with the plugin's current path; clicking it opens the gallery.
 */
using UnityEngine;

public class IntentPluginTestGallery : MonoBehaviour
{
    void OnGUI() 
    {
        if (GUI.Button(new Rect(0, 0, 800, 200), IntentPlugin.get_instance().get_path()))
            IntentPlugin.get_instance().open_gallery();
    }
}
