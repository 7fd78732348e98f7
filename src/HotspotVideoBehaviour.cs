using UnityEngine;
using RenderHeads.Media.AVProVideo;

/// <summary>
/// A video panel of a hotspot: plays the hotspot's video on its renderer; at each loop the video
/// starts over and the hotspot hears of it (a stick one closes). A shared panel (one of
/// Core.active_hotspot_videos) shows only while Core.hotspot_visiblity is above 0.
/// </summary>
public class HotspotVideoBehaviour : MonoBehaviour {
	public string layout = "default";
	private ElsatorHotspot _hotspot;

	public ElsatorHotspot hotspot {
		get { return _hotspot; }
		set {
			// The same hotspot again keeps its video playing rather than opening it once more.
			if (value == _hotspot) {
				return;
			}
			clear ();
			_hotspot = value;
			if (value != null && value.image != null) {
				value.image.assign_video (gameObject, (go) => {
					MediaPlayer player = go.GetComponent<MediaPlayer> ();
					if (player != null) {
						player.on_loop = on_loop;
					}
				});
			}
		}
	}

	void on_loop (MediaPlayer player) {
		player.Rewind (false);
		player.Play ();
		if (_hotspot != null) {
			_hotspot.on_video_loop ();
		}
	}

	public void clear () {
		_hotspot = null;
		MediaPlayer player = GetComponent<MediaPlayer> ();
		if (player != null) {
			player.on_loop = null;
			player.Stop ();
		}
	}

	void Update () {
		bool visible = Core.get_instance ().hotspot_visiblity > 0 || !Core.get_instance ().active_hotspot_videos.Contains (this);
		GetComponent<Renderer> ().enabled = _hotspot != null && visible;
	}
}
