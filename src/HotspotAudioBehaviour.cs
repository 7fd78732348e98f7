using UnityEngine;

/// <summary>
/// Plays a hotspot's audio on the AudioSource beside it; each set starts the audio over. The
/// shared one (Core.active_hotspot_audio) takes Core.hotspot_visiblity as its volume.
/// </summary>
public class HotspotAudioBehaviour : MonoBehaviour {
	private ElsatorHotspot _hotspot;

	public ElsatorHotspot hotspot {
		get { return _hotspot; }
		set {
			clear ();
			_hotspot = value;
			if (value != null && value.audio != null) {
				value.audio.assign_audio (GetComponent<AudioSource> ());
			}
		}
	}

	public void clear () {
		_hotspot = null;
		AudioSource source = GetComponent<AudioSource> ();
		source.Stop ();
		source.clip = null;
	}

	void Update () {
		if (Core.get_instance ().active_hotspot_audio == this) {
			GetComponent<AudioSource> ().volume = Core.get_instance ().hotspot_visiblity;
		}
	}
}
