// Stands in for Unity's Android player class com.unity3d.player.UnityPlayer (its static
// currentActivity) and the activity behind it.
namespace com.unity3d.player {

public class UnityPlayer {
	public static UnityPlayerActivity currentActivity = new UnityPlayerActivity();
}

public class UnityPlayerActivity {
	// The activity stands in for its application context too.
	public object getApplicationContext() {
		return this;
	}
}
}
