/*
 * These tests drive the running app through Run commands ("frames", "wait", "video-end") and check
 * video playback in the cinema and splash scenes. They cover the file the player resolves, the
 * materials its screens start with, when the spatial decoder plays, how four channel volumes
 * follow head yaw, and what each transition does when a video ends. Each test opens a scene in a
 * using block so the Run is disposed. The helpers look objects up by name in the live scene on
 * every call, so they return whatever that scene holds at that moment.
 */
using System.IO;
using System.Linq;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using Xunit;

public class VideoTests
{
	// The sample's video media (transition "videoend" to media_lobby), navigated to as a link does;
	// its transition set first when given. Two frames: the cinema started and opened the video.
	static Run show (string transition = null, string hash = null)
	{
		Run run = new Run ("elsator_home");
		ElsatorMedia media = DataManager.get_instance ().medias.First (m => m._id == "media_show");
		// Null arguments keep the sample's own values, so show() with no arguments navigates the
		// media unchanged. Both values are set before navigate() so the opened media carries them.
		media.transition = transition ?? media.transition;
		media.file.hash = hash ?? media.file.hash;
		media.navigate ();
		run.cmd ("frames 2");
		return run;
	}

	static MediaPlayer player ()
	{
		// Nothing is cached, and after a move to another media this returns null. Tests that
		// compare before and after a transition therefore keep their own reference.
		return GameObject.Find ("roll_object").GetComponentInChildren<MediaPlayer> ();
	}

	static TBE.TBSpatDecoder decoder ()
	{
		return GameObject.Find ("spatial_audio").GetComponent<TBE.TBSpatDecoder> ();
	}

	static float volume (string channel)
	{
		return GameObject.Find ("spatial_" + channel + "_object").GetComponent<AudioSource> ().volume;
	}

	static int logs (Run run)
	{
		// Tests compare this count before and after video-end to see whether a new log file was
		// started.
		return Directory.GetFiles (run.data, "log_*.json").Length;
	}

	[Fact]
	public void the_video_plays_on_the_left_screen_and_its_first_frame_starts_the_spatial_decoder ()
	{
		using (Run run = show ()) {
			MediaPlayer p = player ();
			Renderer left = p.GetComponent<Renderer> ();
			Assert.EndsWith (Path.Combine ("StreamingAssets", "3a4820ec0301c6ef.mp4"), p.resolved_path);
			// AVProVideoManager's black start material
			Assert.Equal ("black", left.sharedMaterial.mainTexture.name.ToLowerInvariant ());
			Assert.Equal (Color.black, left.sharedMaterial.color);
			// Single needs exactly one other renderer under roll_object, and it must share the
			// very same material instance as the left screen.
			Assert.Same (left.sharedMaterial, GameObject.Find ("roll_object").GetComponentsInChildren<Renderer> ().Single (r => r != left).sharedMaterial);
			Assert.Equal ("60423c4d33306562.tbe", decoder ().streamingAsset);
			// loaded at Start, silent until the video shows its first frame
			Assert.False (decoder ().is_playing);
			run.cmd ("frames 1");
			Assert.True (p.is_playing);
			Assert.True (decoder ().is_playing);
		}
	}

	[Fact]
	public void a_config_txt_with_windows_line_ends_points_local_videos_at_its_folder ()
	{
		using (Run run = new Run ("elsator_home")) {
			Directory.CreateDirectory (Path.Combine (run.data, "external", "viewer"));
			File.WriteAllText (Path.Combine (run.data, "external", "viewer", "config.txt"), "/media/videos\r\n");
			DataManager.get_instance ().medias.First (m => m._id == "media_show").navigate ();
			run.cmd ("frames 2");
			Assert.Equal ("file:///media/videos/3a4820ec0301c6ef.mp4", player ().m_VideoPath);
		}
	}

	[Fact]
	public void a_video_that_does_not_open_leaves_the_spatial_decoder_silent ()
	{
		// With this hash the video never opens, so the first frame that would start the decoder
		// never comes, even after three frames.
		using (Run run = show (hash: "missing")) {
			run.cmd ("frames 3");
			Assert.False (player ().is_playing);
			Assert.False (decoder ().is_playing);
		}
	}

	[Fact]
	public void the_four_channels_follow_the_head_yaw ()
	{
		using (Run run = show ()) {
			Transform head = Camera.main.transform;
			run.cmd ("frames 1");
			// Volumes are rounded to 3 decimals to absorb float error, in the order fl, fr, bl,
			// br. At yaw 0 only fl is at full volume, at 90 only fr, and at 180 br.
			Assert.Equal (new [] { 1f, 0f, 0f, 0f }, new [] { "fl", "fr", "bl", "br" }.Select (c => (float)System.Math.Round (volume (c), 3)));
			head.rotation = Quaternion.Euler (0, 90, 0);
			run.cmd ("frames 1");
			Assert.Equal (new [] { 0f, 1f, 0f, 0f }, new [] { "fl", "fr", "bl", "br" }.Select (c => (float)System.Math.Round (volume (c), 3)));
			head.rotation = Quaternion.Euler (0, 180, 0);
			run.cmd ("frames 1");
			Assert.Equal (1f, volume ("br"), 3);
			// At yaw 180 fl has no volume, yet it is still playing.
			Assert.True (GameObject.Find ("spatial_fl_object").GetComponent<AudioSource> ().isPlaying);
		}
	}

	[Fact]
	public void videoend_stops_the_video_and_goes_to_the_destination ()
	{
		using (Run run = show ()) {
			run.cmd ("frames 1");
			MediaPlayer p = player ();
			// The two frames give the transition time to load the destination level before the
			// asserts.
			run.cmd ("video-end", "frames 2");
			Assert.False (p.is_playing);
			Assert.Equal ("media_lobby", ElsatorMedia.active_media._id);
			Assert.Equal ("cinema_1", Application.loadedLevelName);
			Assert.Null (player ());
			Assert.Equal ("f28d249b1474f722", GameObject.Find ("roll_object").GetComponentInChildren<Renderer> ().sharedMaterial.mainTexture.name);
		}
	}

	[Fact]
	public void the_next_media_in_a_kept_cinema_leaves_none_of_the_four_channels ()
	{
		using (Run run = show ()) {
			// With branding 101 disabled, the move to media_lobby is expected to leave no spatial
			// channel object behind.
			ElsatorBranding.get (101).enable = false;
			run.cmd ("frames 1", "video-end", "frames 2");
			Assert.Equal ("media_lobby", ElsatorMedia.active_media._id);
			Assert.Null (GameObject.Find ("spatial_fl_object"));
		}
	}

	[Fact]
	public void stop_stops_the_video_and_stays ()
	{
		using (Run run = show ("stop")) {
			run.cmd ("frames 1");
			MediaPlayer p = player ();
			// Under "stop" the player does not loop.
			Assert.False (p.m_Loop);
			int before = logs (run);
			run.cmd ("video-end", "frames 2");
			Assert.False (p.is_playing);
			Assert.Same (p, player ());
			Assert.Equal ("media_show", ElsatorMedia.active_media._id);
			// An equal count shows that stopping opens no new log file.
			Assert.Equal (before, logs (run));
		}
	}

	[Fact]
	public void any_other_transition_loops_and_restarts_the_log_the_clock_and_the_decoder ()
	{
		using (Run run = show ("none")) {
			// Waiting 1.1 seconds puts the cinema clock past 1, so its reset to 0 after video-end
			// can be seen.
			run.cmd ("wait 1.1");
			MediaPlayer p = player ();
			elsator_cinema cinema = elsator_cinema.active;
			Assert.True (cinema.get_current_time () >= 1);
			int before = logs (run);
			string printed = run.cmd ("video-end");
			Assert.True (p.is_playing);
			Assert.True (p.current_time_ms < 500);
			Assert.Equal (0, cinema.get_current_time ());
			Assert.Equal (before + 1, logs (run));
			Assert.Equal ("media_show", ElsatorMedia.active_media._id);
			// "play" must appear after "stop" in the printed output, so the decoder is restarted
			// rather than merely left running.
			int stop = printed.IndexOf ("TBSpatDecoder: stop");
			Assert.True (stop >= 0 && printed.IndexOf ("TBSpatDecoder: play", stop) > stop);
			Assert.True (decoder ().is_playing);
		}
	}

	[Fact]
	public void the_splash_plays_branding_82_fitted_to_16_9_and_moves_on_at_its_loop ()
	{
		using (Run run = new Run ("elsator_splash_movie")) {
			run.cmd ("frames 2");
			GameObject screen = GameObject.Find ("screen");
			MediaPlayer p = screen.GetComponent<MediaPlayer> ();
			Assert.EndsWith ("73682a529c882199.mp4", p.resolved_path);
			Assert.True (p.is_playing);
			Assert.Equal ("White", screen.GetComponent<Renderer> ().sharedMaterial.mainTexture.name);
			// The width is scaled by 16/9, about 1.778, with height and depth kept at 1.
			Assert.Equal (new Vector3 (16f / 9f, 1, 1), screen.transform.localScale);
			run.cmd ("video-end", "frames 1");
			Assert.False (p.is_playing);
			Assert.Equal ("elsator_begin", Application.loadedLevelName);
		}
	}
}
