// Stands in for the Android side of the Java bridge: registers, when the assembly loads, the C#
// handlers that AndroidJavaClass calls for each Java class name.
using System.Runtime.CompilerServices;
using UnityEngine;

static class AndroidBridge {
	[ModuleInitializer]
	internal static void register_handlers() {
		AndroidJavaObject.register("com.elravex.intentplugin.IntentPlugin", new com.elravex.intentplugin.IntentPlugin());
		AndroidJavaObject.register("com.unity3d.player.UnityPlayer", new com.unity3d.player.UnityPlayer());
		AndroidJavaObject.register("com.google.ads.conversiontracking.AdWordsConversionReporter", new com.google.ads.conversiontracking.AdWordsConversionReporter());
	}
}
