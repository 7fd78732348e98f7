/*
 * Each test starts a Run on the empty scene, adds a demo scene with the `add` command, and drives
 * it through `cmd` with frame steps and clicks. It then checks the loaded level, player state, GUI
 * texts, transforms or uploaded files. Every video is a tiny clip made by Run.video. preload
 * writes its movies into the shared StreamingAssets folder and deletes them afterwards, so those
 * files never outlive one test.
 */
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The demo and test scenes, each made with `add` in the empty scene, on tiny videos made by ffmpeg.</summary>
public class DemoSceneTests
{
	/// <summary>
	/// preload makes only the first `made` names in this order, so a count of 2 leaves Home.mp4
	/// absent.
	/// </summary>
	static readonly string[] preloads = { "Helicopter.mp4", "MerlinIntro.mp4", "Home.mp4" };

	static MediaPlayerCtrl player (string name)
	{
		// The null-conditional returns null when no object has that name, without calling
		// GetComponent.
		return GameObject.Find (name)?.GetComponent<MediaPlayerCtrl> ();
	}

	/// <summary>The preload scene with the named movies made in StreamingAssets (where its relative names resolve), removed after.</summary>
	static void preload (int made, Action<Run> check)
	{
		// The finally deletes all three names, made or not, so a failing check still leaves
		// StreamingAssets empty for the next test.
		try {
			for (int i = 0; i < made; i++) {
				Run.video (Path.Combine (Application.streamingAssetsPath, preloads [i]));
			}
			using (Run run = new Run ("empty")) {
				// After one frame the scene has made its screens, but no player is ready yet.
				run.cmd ("add EasyMovieTextureLoad", "frames 1");
				check (run);
			}
		} finally {
			foreach (string name in preloads) {
				File.Delete (Path.Combine (Application.streamingAssetsPath, name));
			}
		}
	}

	[Fact]
	public void preload_scene_reaches_play1_only_after_its_players_are_ready ()
	{
		preload (3, run => {
			// load made a screen for each movie and recorded it: the manager lists them, none ready yet
			Assert.Equal ("empty", Application.loadedLevelName);
			Assert.Equal (MediaPlayerCtrl.MEDIAPLAYER_STATE.NOT_READY, player ("Sphere").m_CurrentState);
			// Each GUI text begins with a movie name followed by a space, so this cuts at the
			// first space and requires the screens to be in preloads order.
			Assert.Equal (preloads, GUI.last_texts.ConvertAll (t => t.Substring (0, t.IndexOf (' '))).ToArray ());
			run.cmd ("frames 4");
			Assert.Equal ("EasyMovieTexturePlay1", Application.loadedLevelName);
		});
	}

	[Fact]
	public void a_missing_preload_movie_keeps_the_preload_scene ()
	{
		preload (2, run => {
			// With Home.mp4 absent, the level stays empty after six frames and that movie reports
			// ERROR.
			run.cmd ("frames 6");
			Assert.Equal ("empty", Application.loadedLevelName);
			Assert.Contains ("Home.mp4 : True -> ERROR ", GUI.last_texts);
			Assert.Contains ("Helicopter.mp4 : True -> PLAYING ", GUI.last_texts);
		});
	}

	[Fact]
	public void play_scene_shows_its_player_then_loads_the_next_level ()
	{
		using (Run run = new Run ("empty")) {
			string path = Run.video (Path.Combine (run.data, "a.mp4"));
			run.cmd ("add EasyMovieTexturePlay path=" + path + " next_level=elsator_home", "frames 3");
			// The scene prints its path, then a line with the path and the PLAYING state.
			Assert.Equal (new [] { path, path + " : True -> PLAYING " }, GUI.last_texts);
			run.cmd ("frames 200");
			Assert.Equal ("elsator_home", Application.loadedLevelName);
		}
	}

	[Fact]
	public void control_scene_foward_moves_the_position_by_a_tenth_of_the_duration ()
	{
		using (Run run = new Run ("empty")) {
			// The lavfi input makes a two-second 64x36 clip, so the duration is 2000 ms and a
			// tenth of it is 200 ms.
			run.cmd ("add EasyMovieTextureControl path=" + Run.video (Path.Combine (run.data, "a.mp4"), "-f lavfi -i color=s=64x36:d=2"), "frames 3", "click Pause/Play", "frames 2");
			MediaPlayerCtrl control = player ("Quad");
			Assert.Equal (MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED, control.m_CurrentState);
			// a 16:9 screen in the quad's plane
			Assert.Equal (new Vector3 (1.6f, 0.9f, 1f), control.transform.localScale);
			Assert.Equal (2000, control.GetDuration ());
			int before = control.GetSeekPosition ();
			run.cmd ("click Foward", "frames 2");
			// Foward adds 200 ms, and the Rewind below takes the same 200 ms back to the starting
			// position.
			Assert.Equal (before + 200, control.GetSeekPosition ());
			run.cmd ("click Rewind", "frames 2");
			Assert.Equal (before, control.GetSeekPosition ());
		}
	}

	[Fact]
	public void finder_opens_a_folder_plays_a_file_on_a_quad_and_finish_removes_it ()
	{
		using (Run run = new Run ("empty")) {
			string path = Run.video (Path.Combine (run.data, "external", "movies", "a.mp4"));
			run.cmd ("add EasyMovieTextureFinder", "frames 2", "click movies", "frames 2");
			Assert.Equal (new [] { "finish", "..", "a.mp4" }, GUI.last_texts);
			run.cmd ("click a.mp4", "frames 3");
			Assert.Equal ("file://" + path, player ("Quad").resolved_path);
			Assert.Equal (MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING, player ("Quad").m_CurrentState);
			Assert.Equal (new Vector3 (1.6f, 0.9f, 1f), player ("Quad").transform.localScale);
			run.cmd ("click finish", "frames 2");
			Assert.Null (GameObject.Find ("Quad"));
		}
	}

	[Fact]
	public void video_copy_texture_shows_its_playing_source ()
	{
		using (Run run = new Run ("empty")) {
			run.cmd ("add EasyMovieTextureControl path=" + Run.video (Path.Combine (run.data, "a.mp4")), "frames 1", "add VideoCopyTexture+Quad m_srcVideo=Quad", "frames 3");
			Assert.Same (player ("Quad").GetVideoTexture (), GameObject.Find ("VideoCopyTexture").GetComponent<Renderer> ().material.mainTexture);
		}
	}

	[Fact]
	public void intent_plugin_scenes_change_the_volume_and_open_the_gallery ()
	{
		using (Run run = new Run ("empty")) {
			int level = com.elravex.intentplugin.IntentPlugin.volume_level;
			// Two raises and one lower give a net change of one step from the starting level.
			run.cmd ("add IntentPluginTest", "frames 1", "click Raise", "frames 1", "click Raise", "frames 1", "click Lower", "frames 1");
			Assert.Equal (level + 1, com.elravex.intentplugin.IntentPlugin.volume_level);
			run.cmd ("add IntentPluginTestGallery", "frames 1", "click " + Application.persistentDataPath, "frames 1");
			Assert.Equal (new [] { Application.persistentDataPath }, com.elravex.intentplugin.IntentPlugin.galleries_opened);
		}
	}

	[Fact]
	public void thumbnail_scene_upload_arrives_under_the_date_device_file_key ()
	{
		Server.start ();
		// The settings point s3_url at the local test server, so the upload lands under
		// Server.root.
		using (Run run = new Run ("empty", s => s ["s3_url"] = Server.url)) {
			Run.video (Path.Combine (run.data, "external", "a.mp4"));
			run.cmd ("add IntentPluginTestVideoThumbnail+Quad name=onPostExecute", "frames 2", "click a.mp4");
			string stored = Path.Combine (Server.root, "viewer", DateUtils.to_safe_date_string (DateTime.UtcNow), SystemInfo.deviceUniqueIdentifier, "a.png");
			// Steps five frames at a time until the log shows the upload finished or 30 seconds
			// pass; the assert below shows the log if the file is missing.
			for (Stopwatch watch = Stopwatch.StartNew (); !run.log.ToString ().Contains ("/a.png done") && watch.Elapsed.TotalSeconds < 30;) {
				run.cmd ("frames 5");
			}
			Assert.True (File.Exists (stored), run.log.ToString ());
			Assert.Equal (File.ReadAllBytes (Path.Combine (run.data, "a.png")), File.ReadAllBytes (stored));
			// The thumbnail texture is 64 pixels wide, the clip's width.
			Assert.Equal (64, GameObject.Find ("onPostExecute").GetComponent<Renderer> ().material.mainTexture.width);
		}
	}
}
