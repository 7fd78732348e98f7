// Stand-in for UnityEngine.AudioSource, AudioClip and AudioDataLoadState: state only (clip, playing,
// volume), no sound.
using System;

namespace UnityEngine {

public enum AudioDataLoadState {
	Unloaded,
	Loading,
	Loaded,
	Failed
}

public class AudioClip : Object {
	// Stand-in: a handle named after its file (Resources.Load makes it); not decoded.
	public AudioClip(string name) {
		this.name = name;
	}

	public float length { get { return 0; } }
	public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }
}

public class AudioSource : Behaviour {
	public AudioClip clip;
	public bool loop;
	// Held only: the engine sends Awake to MonoBehaviours alone, and no caller needs a clip to start by itself.
	public bool playOnAwake = true;
	public bool spatialize;
	public float spatialBlend;
	float m_Volume = 1;
	bool playing;

	// Clamped to 0..1, as Unity does.
	public float volume {
		get { return m_Volume; }
		set { m_Volume = Math.Clamp(value, 0f, 1f); }
	}

	public bool isPlaying { get { return playing; } }

	public void Play() {
		playing = true;
	}

	public void Stop() {
		playing = false;
	}

	// Plays a one-shot clip: here it is only traced.
	public static void PlayClipAtPoint(AudioClip clip, Vector3 position) {
		Debug.Log("PlayClipAtPoint " + (clip == null ? "null" : clip.name));
	}
}

}
