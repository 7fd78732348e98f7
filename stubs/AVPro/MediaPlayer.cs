// Stands in for AVPro Video (RenderHeads.Media.AVProVideo): MediaPlayer, its Events and ErrorCode.
// No decoding: an opened file is "ready" a frame later, a clock runs while playing, and the
// host's video-end (host_video_end) makes every playing player reach its end.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace RenderHeads.Media.AVProVideo {

public enum ErrorCode { None = 0, LoadFailed = 100 }

public class MediaPlayerEvent {
	public enum EventType { ReadyToPlay, Started, FirstFrameReady, FinishedPlaying, Error }

	List<Action<MediaPlayer, EventType, ErrorCode>> listeners = new List<Action<MediaPlayer, EventType, ErrorCode>>();

	public void AddListener(Action<MediaPlayer, EventType, ErrorCode> call) { listeners.Add(call); }
	public void Invoke(MediaPlayer player, EventType type, ErrorCode code) {
		foreach (var call in listeners.ToArray()) call(player, type, code);
	}
}

public class MediaPlayer : MonoBehaviour {
	public enum FileLocation { AbsolutePathOrURL, RelativeToStreamingAssetsFolder }

	public bool m_Loop;
	public bool m_AutoStart = true;
	public string m_VideoPath;
	// Patched vendor code: called when the video reaches its end.
	public Action<MediaPlayer> on_loop;

	// Stand-in state.
	public bool is_playing;
	public bool is_open;
	public string resolved_path;
	static List<MediaPlayer> players = new List<MediaPlayer>();
	MediaPlayerEvent events = new MediaPlayerEvent();
	int open_frame = -1;
	bool exists, play_requested;
	double clock_ms;
	long clock_start;

	public MediaPlayerEvent Events { get { return events; } }

	public double current_time_ms {
		get { return clock_ms + (is_playing ? Stopwatch.GetElapsedTime(clock_start).TotalMilliseconds : 0); }
	}

	public bool OpenVideoFromFile(FileLocation location, string path, bool autoPlay = true) {
		m_VideoPath = path;
		resolved_path = location == FileLocation.RelativeToStreamingAssetsFolder ? Path.Combine(Application.streamingAssetsPath, path) : path;
		string local = resolved_path.StartsWith("file://") ? resolved_path.Substring(7) : resolved_path;
		exists = local.StartsWith("http://") || local.StartsWith("https://") || File.Exists(local);
		is_open = false;
		is_playing = false;
		clock_ms = 0;
		play_requested = autoPlay;
		open_frame = Engine.frame_count;
		if (!players.Contains(this)) players.Add(this);
		Debug.Log("MediaPlayer: open " + resolved_path + (exists ? "" : " (missing)"));
		return exists;
	}

	void Update() {
		if (open_frame < 0 || Engine.frame_count == open_frame) return;
		open_frame = -1;
		if (!exists) {
			events.Invoke(this, MediaPlayerEvent.EventType.Error, ErrorCode.LoadFailed);
			return;
		}
		is_open = true;
		events.Invoke(this, MediaPlayerEvent.EventType.ReadyToPlay, ErrorCode.None);
		if (play_requested) Play();
		events.Invoke(this, MediaPlayerEvent.EventType.FirstFrameReady, ErrorCode.None);
	}

	public void Play() {
		if (!is_open) { play_requested = true; return; }
		if (is_playing) return;
		is_playing = true;
		clock_start = Stopwatch.GetTimestamp();
		events.Invoke(this, MediaPlayerEvent.EventType.Started, ErrorCode.None);
	}

	// AVPro's Stop pauses: the position stays.
	public void Stop() {
		play_requested = false;
		clock_ms = current_time_ms;
		is_playing = false;
	}

	public void Rewind(bool pause) {
		if (pause) Stop();
		clock_ms = 0;
		clock_start = Stopwatch.GetTimestamp();
	}

	// The host's video-end: each playing player reaches its end (loops or stops) and on_loop is called.
	public static void host_video_end() {
		players.RemoveAll(p => p == null);
		foreach (MediaPlayer p in players.ToArray()) {
			if (!p.is_playing) continue;
			Debug.Log("MediaPlayer: end of " + p.resolved_path);
			if (p.m_Loop) {
				p.Rewind(false);
			} else {
				p.Stop();
				p.events.Invoke(p, MediaPlayerEvent.EventType.FinishedPlaying, ErrorCode.None);
			}
			if (p.on_loop != null) p.on_loop(p);
		}
	}
}
}
