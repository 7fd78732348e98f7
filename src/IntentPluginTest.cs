/*
 * Draws two large on-screen buttons whose clicks ask the IntentPlugin singleton to raise or lower
 * the volume.
 */
using UnityEngine;

public class IntentPluginTest : MonoBehaviour
{
    void OnGUI() 
    {
        if (GUI.Button(new Rect(10, 10, 200, 200), "Raise"))
            IntentPlugin.get_instance().volume_raise();

        if (GUI.Button(new Rect(10, 10 + 200, 200, 200), "Lower"))
            IntentPlugin.get_instance().volume_lower();
    }
}
