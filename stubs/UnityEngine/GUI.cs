// Stand-in for Unity's immediate-mode GUI (UnityEngine.GUI, GUILayout, GUILayoutOption).
// Nothing is drawn: the texts of the last frame are kept for the host, and a host click makes the next
// frame's Button with that text return true once.
using System.Collections.Generic;

namespace UnityEngine {

public static class GUI {
	// Stand-in: texts of Box/Button drawn since the last new_frame (the last frame's after Engine.Frame).
	public static List<string> last_texts = new List<string>();
	static List<string> clicks = new List<string>();
	static List<string> clicks_this_frame = new List<string>();

	// Stand-in: called by Engine before OnGUI; starts a new list of texts and arms the pending clicks.
	public static void new_frame() {
		last_texts = new List<string>();
		clicks_this_frame = clicks;
		clicks = new List<string>();
	}

	// Stand-in: the next frame's Button labelled `label` returns true once.
	public static void click(string label) {
		clicks.Add(label);
	}

	public static bool Button(Rect position, string text) {
		last_texts.Add(text);
		return clicks_this_frame.Remove(text);
	}

	public static void Box(Rect position, string text) {
		last_texts.Add(text);
	}
}

public static class GUILayout {
	public static void Box(string text, params GUILayoutOption[] options) {
		GUI.Box(new Rect(0, 0, 0, 0), text);
	}

	public static bool Button(string text, params GUILayoutOption[] options) {
		return GUI.Button(new Rect(0, 0, 0, 0), text);
	}

	public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) {
		return value;
	}

	public static GUILayoutOption Height(float height) {
		return new GUILayoutOption("height", height);
	}
}

public sealed class GUILayoutOption {
	internal string type;
	internal float value;

	internal GUILayoutOption(string type, float value) {
		this.type = type;
		this.value = value;
	}
}

}
