/*
 * Walks the local video path: the finder lists external storage, prepare picks a player mode for
 * the chosen file, and options store the playback settings. videos builds a Run with two small
 * generated videos and a text file under external/sub. again restarts the app from a saved
 * PlayerPrefs.json, so a test can check what an earlier run stored. The remaining helpers read
 * rows, images and texts back from the scene by object name.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LocalVideoTests
{
	/// <summary>A run not started yet whose external storage (&lt;data&gt;/external) holds sub/ with
	/// tour_360.mp4, side_by_side.mp4 (red over blue in both halves, as a side-by-side frame) and
	/// notes.txt.</summary>
	static Run videos ()
	{
		// Each rejected Run is disposed, and the loop tries again until the random data path holds
		// neither 360 nor 180.
		while (true) {
			Run run = new Run (null);
			// classify reads the whole path first: a random folder name holding 360 or 180 would decide
			if (run.data.Contains ("360") || run.data.Contains ("180")) {
				run.Dispose ();
				continue;
			}
			string sub = Path.Combine (run.data, "external", "sub");
			Directory.CreateDirectory (sub);
			// The generated frame is 64 wide, which is the thumbnail width the tests check later.
			Run.video (Path.Combine (sub, "tour_360.mp4"), "-f lavfi -i testsrc=size=64x32:duration=1:rate=5");
			// Two 64 by 16 colour frames stacked vertically make a 64 by 32 frame, red on top and
			// blue below, so its left and right halves match while its top and bottom differ.
			Run.video (Path.Combine (sub, "side_by_side.mp4"), "-f lavfi -i color=red:size=64x16:duration=1:rate=5 -f lavfi -i color=blue:size=64x16:duration=1:rate=5 -filter_complex vstack");
			File.WriteAllText (Path.Combine (sub, "notes.txt"), "");
			return run;
		}
	}

	/// <summary>A new start of the app with the PlayerPrefs an earlier run stored.</summary>
	static Run again (string prefs, string scene)
	{
		Run run = new Run (null);
		// The folder and prefs file must exist before start, because the scene reads the prefs
		// when it starts.
		Directory.CreateDirectory (run.data);
		File.WriteAllText (Path.Combine (run.data, "PlayerPrefs.json"), prefs);
		run.host.start (scene);
		return run;
	}

	static string prefs (Run run)
	{
		return File.ReadAllText (Path.Combine (run.data, "PlayerPrefs.json"));
	}

	static string text (string name)
	{
		return GameObject.Find (name).GetComponent<Text> ().text;
	}

	static Transform[] rows ()
	{
		// Rows destroyed when the folder changes compare equal to null under Unity's operator, so
		// the Where drops them.
		return GameObject.Find ("contents_parent").transform.Cast<Transform> ().Where (t => t != null).ToArray ();
	}

	static string[] row_names ()
	{
		return rows ().Select (t => t.Find ("Text").GetComponent<Text> ().text).ToArray ();
	}

	static Texture row_image (string name)
	{
		return rows ().First (t => t.Find ("Text").GetComponent<Text> ().text == name).Find ("RawImage").GetComponent<RawImage> ().texture;
	}

	[Fact]
	public void the_finder_lists_opens_folders_and_remembers_the_folder ()
	{
		string external, sub, stored;
		using (Run run = videos ()) {
			external = Path.Combine (run.data, "external");
			sub = Path.Combine (external, "sub");
			run.host.start ("elsator_finder");
			Assert.Equal (new [] { "..", "sub" }, row_names ());
			Assert.Equal (external, text ("current_path_text"));

			run.cmd ("press sub", "frames 1");
			// videos only (notes.txt is filtered out), sorted, each with the play icon until its thumbnail comes
			Assert.Equal (new [] { "..", "side_by_side.mp4", "tour_360.mp4" }, row_names ());
			Assert.Equal ("ic_action_play_over_video", row_image ("tour_360.mp4").name);
			Assert.Equal (sub, text ("current_path_text"));
			// Half a second lets the thumbnail replace the play icon; its width of 64 comes from
			// the generated video.
			run.cmd ("wait 0.5");
			Assert.Equal (64, row_image ("tour_360.mp4").width);

			run.cmd ("press ..", "frames 1");
			Assert.Equal (new [] { "..", "sub" }, row_names ());
			run.cmd ("press sub", "frames 1");
			// Opening sub again just before the prefs are read makes sub the stored folder that
			// the next start restores.
			stored = prefs (run);

			// a video row opens prepare for its full path; the path alone gives the mode
			run.cmd ("press tour_360.mp4", "wait 0.3");
			Assert.Equal ("elsator_prepare", Application.loadedLevelName);
			Assert.Equal (Path.Combine (sub, "tour_360.mp4"), Core.get_instance ().active_movie_path);
			Assert.Equal ("tour_360.mp4", text ("movie_file_name_text"));
			// The 360 in the file name alone selects Spherical.
			Assert.Equal (VRUtils.VRType.Spherical, Core.get_instance ().active_player_mode);
		}
		using (Run run = again (stored, "elsator_finder")) {
			Assert.Equal (sub, text ("current_path_text"));
			Assert.Equal (new [] { "..", "side_by_side.mp4", "tour_360.mp4" }, row_names ());
		}
		// a stored folder that is gone opens external storage instead
		Directory.Delete (sub, true);
		using (Run run = again (stored, "elsator_finder")) {
			Assert.Equal (Core.get_instance ().external_storage_path, text ("current_path_text"));
		}
	}

	[Fact]
	public void prepare_guesses_by_path_then_classifies_by_the_thumbnail ()
	{
		using (Run run = videos ()) {
			string path = Path.Combine (run.data, "external", "sub", "side_by_side.mp4");
			Core.get_instance ().active_movie_path = path;
			run.host.start ("elsator_prepare");
			Assert.Equal ("side_by_side.mp4", text ("movie_file_name_text"));
			// no path rule and no thumbnail yet: mono
			Assert.Equal (VRUtils.VRType.Single, Core.get_instance ().active_player_mode);

			// The wait lets the thumbnail be generated and saved at get_save_path, after which the
			// mode is decided from its pixels.
			run.cmd ("wait 0.5");
			Assert.True (File.Exists (VideoThumbnailRawImage.get_save_path (path)));
			Assert.Equal (64, GameObject.Find ("thumbnail_raw_image").GetComponent<RawImage> ().texture.width);
			// both halves alike, top and bottom not: side by side
			Assert.Equal (VRUtils.VRType.LeftRight, Core.get_instance ().active_player_mode);

			run.cmd ("press on_play", "frames 2");
			Assert.Equal ("elsator_options", Application.loadedLevelName);
		}
	}

	static bool shown (string button)
	{
		return GameObject.Find (button).GetComponent<Image> ().enabled;
	}

	[Fact]
	public void options_step_the_fov_set_the_toggles_and_store_the_settings ()
	{
		string stored;
		using (Run run = new Run ("elsator_options")) {
			Assert.Equal ("90", text ("fov_text"));
			Assert.True (shown ("on_head_track_rich"));
			// 90 + 10 - 1 gives the stored 99, and the label reads 81, which is 180 minus 99, just
			// as 90 read 90.
			run.cmd ("press on_fov_plus_10", "press on_fov_minus_1");
			Assert.Equal (99f, Core.get_instance ().fov);
			Assert.Equal ("81", text ("fov_text"));

			run.cmd ("press on_distotion_correction", "press on_sticky_screen", "press on_head_track_simple");
			Assert.False (Core.get_instance ().use_distortion_correction);
			Assert.True (Core.get_instance ().use_sticky_screen);
			// The four head-track buttons act as one choice: after Simple is pressed, only its
			// image is enabled.
			Assert.Equal (new [] { false, false, true, false }, new [] { shown ("on_head_track_rich"), shown ("on_head_track_rich_rollkiller"), shown ("on_head_track_simple"), shown ("on_head_track_nothing") });

			run.cmd ("press on_play", "frames 2");
			Assert.Equal ("elsator_advertisement", Application.loadedLevelName);
			stored = prefs (run);
		}
		// The restart reads the stored prefs, so the fov label, both toggles and the tracking mode
		// come back as they were set.
		using (Run run = again (stored, "elsator_options")) {
			Assert.Equal ("81", text ("fov_text"));
			Assert.Equal (VRUtils.VRHeadTrakingMode.Simple, Core.get_instance ().headtracking_mode);
			Assert.False (GameObject.Find ("on_distotion_correction").GetComponent<Toggle> ().isOn);
			Assert.True (GameObject.Find ("on_sticky_screen").GetComponent<Toggle> ().isOn);
			Assert.True (shown ("on_head_track_simple") && !shown ("on_head_track_rich"));
		}
	}
}
