// Stands in for EasyMovieTexture's MediaPlayerCtrl. No decoding: the file opens in Start (or Load),
// is READY (PLAYING with m_bAutoPlay) a frame later, or ERROR when missing or no video to ffprobe;
// a clock runs while playing; the duration comes from ffprobe; the host's video-end (host_video_end)
// ends the video.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class MediaPlayerCtrl : MonoBehaviour {
	public enum MEDIAPLAYER_STATE { NOT_READY, READY, END, PLAYING, PAUSED, STOPPED, ERROR }

	public string m_strFileName;
	public GameObject m_TargetMaterial;
	public bool m_bSupportRockchip = true;
	public bool m_bLoop;
	public bool m_bAutoPlay = true;
	public MEDIAPLAYER_STATE m_CurrentState = MEDIAPLAYER_STATE.NOT_READY;
	// Patched vendor code: called when the video reaches its end.
	public Action<MediaPlayerCtrl> on_loop;

	// Stand-in state.
	public string resolved_path;
	static List<MediaPlayerCtrl> players = new List<MediaPlayerCtrl>();
	int open_frame = -1;
	bool exists, play_requested;
	int duration_ms;
	double clock_ms;
	long clock_start;
	Texture2D video_texture;

	void Start() {
		if (resolved_path == null && !string.IsNullOrEmpty(m_strFileName)) Load(m_strFileName);
	}

	public void Load(string strFileName) {
		m_strFileName = strFileName;
		resolved_path = strFileName.Contains("://") || Path.IsPathRooted(strFileName) ? strFileName
			: Path.Combine(Application.streamingAssetsPath, strFileName);
		string local = resolved_path.StartsWith("file://") ? resolved_path.Substring(7) : resolved_path;
		int probed_ms = File.Exists(local) ? probe_duration_ms(local) : -1;
		exists = local.StartsWith("http://") || local.StartsWith("https://") || probed_ms >= 0;
		duration_ms = Math.Max(0, probed_ms);
		m_CurrentState = MEDIAPLAYER_STATE.NOT_READY;
		play_requested = m_bAutoPlay;
		clock_ms = 0;
		open_frame = Engine.frame_count;
		if (!players.Contains(this)) players.Add(this);
		Debug.Log("MediaPlayerCtrl: open " + resolved_path + (exists ? "" : " (missing)"));
	}

	void Update() {
		if (open_frame < 0 || Engine.frame_count == open_frame) return;
		open_frame = -1;
		m_CurrentState = exists ? MEDIAPLAYER_STATE.READY : MEDIAPLAYER_STATE.ERROR;
		if (exists && play_requested) Play();
	}

	// The duration, or -1 when ffprobe finds no video stream in the file.
	static int probe_duration_ms(string file) {
		try {
			var info = new ProcessStartInfo("ffprobe") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
			foreach (string a in new[] { "-v", "error", "-select_streams", "v:0", "-show_entries", "stream=codec_type:format=duration", "-of", "csv=p=0", file }) info.ArgumentList.Add(a);
			using (Process p = Process.Start(info)) {
				string[] lines = p.StandardOutput.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
				p.WaitForExit();
				double seconds;
				if (Array.IndexOf(lines, "video") < 0) return -1;
				return double.TryParse(lines[lines.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) ? (int)(seconds * 1000) : 0;
			}
		} catch (Exception) {
			return -1;
		}
	}

	public int GetDuration() { return duration_ms; }

	public int GetSeekPosition() {
		double ms = clock_ms + (m_CurrentState == MEDIAPLAYER_STATE.PLAYING ? Stopwatch.GetElapsedTime(clock_start).TotalMilliseconds : 0);
		return duration_ms > 0 ? (int)Math.Min(ms, duration_ms) : (int)ms;
	}

	public void SeekTo(int iSeek) {
		clock_ms = Math.Max(0, duration_ms > 0 ? Math.Min(iSeek, duration_ms) : iSeek);
		clock_start = Stopwatch.GetTimestamp();
	}

	public void Play() {
		if (m_CurrentState == MEDIAPLAYER_STATE.NOT_READY) { play_requested = true; return; }
		if (m_CurrentState == MEDIAPLAYER_STATE.ERROR || m_CurrentState == MEDIAPLAYER_STATE.PLAYING) return;
		if (m_CurrentState == MEDIAPLAYER_STATE.END) clock_ms = 0;
		m_CurrentState = MEDIAPLAYER_STATE.PLAYING;
		clock_start = Stopwatch.GetTimestamp();
	}

	public void Pause() {
		if (m_CurrentState != MEDIAPLAYER_STATE.PLAYING) return;
		clock_ms = GetSeekPosition();
		m_CurrentState = MEDIAPLAYER_STATE.PAUSED;
	}

	public void Stop() {
		play_requested = false;
		clock_ms = 0;
		if (m_CurrentState != MEDIAPLAYER_STATE.NOT_READY && m_CurrentState != MEDIAPLAYER_STATE.ERROR) m_CurrentState = MEDIAPLAYER_STATE.STOPPED;
	}

	// Fits the mesh to the video's aspect in the plug-in; nothing to fit here.
	public void Resize() {
	}

	public MEDIAPLAYER_STATE GetCurrentState() { return m_CurrentState; }

	// A blank placeholder frame once the video is open; null before.
	public Texture2D GetVideoTexture() {
		if (m_CurrentState == MEDIAPLAYER_STATE.NOT_READY || m_CurrentState == MEDIAPLAYER_STATE.ERROR) return null;
		if (video_texture == null) {
			video_texture = new Texture2D(16, 9);
			video_texture.name = m_strFileName;
		}
		return video_texture;
	}

	// The host's video-end: each playing player reaches its end (loops or ends) and on_loop is called.
	public static void host_video_end() {
		players.RemoveAll(p => p == null);
		foreach (MediaPlayerCtrl p in players.ToArray()) {
			if (p.m_CurrentState != MEDIAPLAYER_STATE.PLAYING) continue;
			Debug.Log("MediaPlayerCtrl: end of " + p.resolved_path);
			if (p.m_bLoop) {
				p.SeekTo(0);
			} else {
				p.clock_ms = p.duration_ms;
				p.m_CurrentState = MEDIAPLAYER_STATE.END;
			}
			if (p.on_loop != null) p.on_loop(p);
		}
	}
}
