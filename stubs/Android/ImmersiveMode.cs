// Stands in for the Android immersive-mode plug-in (ImmersiveMode): registrations are recorded.
using System.Collections.Generic;
using UnityEngine;

public static class ImmersiveMode {
	public static List<object> activities = new List<object>();

	public static void AddCurrentActivity() {
		activities.Add(com.unity3d.player.UnityPlayer.currentActivity);
		Debug.Log("ImmersiveMode: current activity added");
	}
}
