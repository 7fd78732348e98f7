/*
 * Puts a 1.6 by 0.9 quad at the origin and has the shared manager load and autoplay the movie at
 * path onto it. It then draws an immediate-mode panel with the path, the current position and the
 * duration, plus buttons to seek forward, seek back and toggle pause.
 */
using UnityEngine;


public class EasyMovieTextureControl : MonoBehaviour {
	public string path;
	GameObject screen_object;
	MediaPlayerCtrl control;

	void Start () {
		screen_object = GameObject.CreatePrimitive(PrimitiveType.Quad);
		screen_object.transform.position = new Vector3(0f, 0f, 0f);
		screen_object.transform.localScale = new Vector3(1.6f, 0.9f, 1f);
		EasyMovieTextureManager.get_instance().load_and_play( path, true, true, screen_object);
		// Read after load_and_play because the manager adds the MediaPlayerCtrl to this quad.
		// Before that, control is null and the panel shows only the path.
		control = screen_object.GetComponent<MediaPlayerCtrl>();
	}

	private float volume = 1f;
	/// <summary>
	/// Starts true to match the autoplay argument. It tracks the button's own toggles, not the
	/// player's state.
	/// </summary>
	private bool playing = true;
	void OnGUI() {
		GUILayout.Box(path);
		if(control != null ){
			GUILayout.Box(control.GetSeekPosition().ToString());
			GUILayout.Box(control.GetDuration().ToString());
			// The slider's return value is discarded, so it only shows progress.
			GUILayout.HorizontalSlider(control.GetSeekPosition(), 0, control.GetDuration());
			if (GUI.Button(new Rect(10.0f, 200.0f, 200.0f, 200.0f), "Foward")) {
				// Moves by a tenth of the duration and does no clamping here. For example, with
				// duration 600 and position 100, the target is 160.
				control.SeekTo(control.GetSeekPosition() + control.GetDuration() / 10);
			}
			if (GUI.Button(new Rect(10.0f, 400.0f, 200.0f, 200.0f), "Rewind")) {
				control.SeekTo(control.GetSeekPosition() - control.GetDuration() / 10);
			}
			if (GUI.Button(new Rect(10.0f, 600.0f, 200.0f, 200.0f), "Pause/Play")) {
				if (playing) {
					control.Pause();
					playing = false;
				}else {
					control.Play();
					playing = true;
				}
			}
		}
	}
}
