// Stands in for Two Big Ears' spatial audio decoder (TBE.TBSpatDecoder, FB 360 Audio): holds its
// asset, trigger types, playing state and external clock. No sound.
using UnityEngine;

namespace TBE {

public enum TriggerType { None, Start }

public class TBSpatDecoder : MonoBehaviour {
	public string streamingAsset;
	public TriggerType loadTriggerType = TriggerType.Start;
	public TriggerType playTriggerType = TriggerType.Start;

	// Stand-in state.
	public bool is_playing;
	public float external_clock_ms = -1;

	void Start() {
		if (playTriggerType == TriggerType.Start) play();
	}

	public void play() {
		is_playing = true;
		Debug.Log("TBSpatDecoder: play " + streamingAsset);
	}

	public void stop() {
		is_playing = false;
		Debug.Log("TBSpatDecoder: stop " + streamingAsset);
	}

	public void setExternalClockInMs(float ms) {
		external_clock_ms = ms;
	}
}
}
