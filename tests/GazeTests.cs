/*
 * Drives the sample tour by gaze. Each test starts the lobby through tour, aims the camera with
 * look or LookAt, lets the fill time pass, and then checks where the tour went or what it shows.
 * tour edits the loaded data before start VR is pressed, so its changes shape what gets built. The
 * helpers read state back through DataManager, ElsatorMedia and the scene's Text components. One
 * test drives the focus state machine directly, without a Run.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GazeTests
{
	// The sample tour started in the cinema at media_lobby with a fill of 0.5 s (branding 105);
	// edit may change the loaded data first.
	static Run tour (Action<DataManager> edit = null)
	{
		Run run = new Run ("elsator_home");
		DataManager data = DataManager.get_instance ();
		// Branding 105's text is the fill time as a string; setting it before on_start_vr gives
		// the tour's gazed objects a 0.5 s fill.
		data.brandings.First (b => b.branding_level_id == 105).text = "0.5";
		if (edit != null) {
			edit (data);
		}
		// The twelve frames let the tour scene load and build its objects before the caller starts
		// looking around.
		run.cmd ("press on_start_vr", "frames 12");
		return run;
	}

	// the active object showing this text
	static GameObject shown (string text)
	{
		// Only active objects count, so a hidden label returns null. Searching every Text lets a
		// test find a label without knowing its object's name.
		Text t = Engine.objects ().SelectMany (o => o.GetComponents<Text> ()).FirstOrDefault (x => x.text == text && x.gameObject.activeInHierarchy);
		return t == null ? null : t.gameObject;
	}

	static string media () => ElsatorMedia.active_media._id;

	static ElsatorInput input (string id) => DataManager.get_instance ().inputs.First (i => i._id == id);

	static ElsatorHotspot board () => DataManager.get_instance ().hotspots.First (h => h._id == "hotspot_board");

	static T shared<T> (string name) where T : Component => GameObject.Find ("shared_hotspot").transform.Find (name).GetComponent<T> ();

	[Fact]
	public void a_link_gazed_at_goes_to_its_destination ()
	{
		// the fill of "0.5" s reads the same where a comma marks decimals
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		// de-DE writes decimals with a comma, so a culture-following parse would misread "0.5";
		// the finally below puts the old culture back for later tests.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo ("de-DE");
		try {
			using (Run run = tour ()) {
				// Looking at 25 50 targets the link. The 1 s wait outlasts the 0.5 s fill, and the
				// frames let the hall load.
				run.cmd ("look 25 50", "wait 1", "frames 12");
				Assert.Equal ("media_hall", media ());
				Assert.Equal ("cinema_1", Application.loadedLevelName);
				Assert.NotNull (shown ("Lobby"));
			}
		} finally {
			System.Globalization.CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void a_gaze_on_an_idle_button_starts_filling_and_fires_only_the_focus_action ()
	{
		int focused = 0, defocused = 0;
		// The callbacks only count their calls, so the tuple below shows exactly which of them the
		// idle state fired.
		FocusData focus = new FocusData (null, on_focus_action: f => focused++, on_defocus_action: f => defocused++);
		focus.set_active (true);
		Assert.IsType<FocusStateIncrease> (new FocusStateIdle ().execute (focus));
		Assert.Equal ((1, 0), (focused, defocused));
	}

	[Fact]
	public void a_glance_shorter_than_the_fill_shows_the_label_then_drains ()
	{
		// A 2 s fill makes the 0.4 s glance end long before the link could fire.
		using (Run run = tour (d => d.brandings.First (b => b.branding_level_id == 105).text = "2")) {
			run.cmd ("look 25 50", "wait 0.4");
			Assert.Equal ("Hall", Core.get_instance ().overlay_text);
			Assert.True (Core.get_instance ().overlay_visibility > 0);
			// Looking away for 1 s lets the overlay drain to zero, and the media stays the lobby.
			run.cmd ("look 50 0", "wait 1");
			Assert.Equal (0, Core.get_instance ().overlay_visibility);
			Assert.Equal ("media_lobby", media ());
		}
	}

	[Fact]
	public void a_hotspot_fills_the_shared_panels_and_a_stick_one_opens_and_closes_its_own ()
	{
		using (Run run = tour ()) {
			run.cmd ("look 50 50", "wait 1");
			Assert.NotNull (shared<RawImage> ("ImageDefault").texture);
			Assert.True (shared<RawImage> ("ImageDefault").enabled);
			Assert.Equal ("Welcome to the lobby.", shared<Text> ("TextDefault").text);
			Assert.NotNull (GameObject.Find ("shared_hotspot").GetComponent<AudioSource> ().clip);

			// The board at 62.5 40 opens its own panel, which hides its label and clears the image
			// in the shared panel.
			run.cmd ("look 62.5 40", "wait 1");
			GameObject opened = board ().opened;
			Assert.True (opened.activeSelf);
			Assert.Equal ("Opening hours: 9 to 17.", opened.transform.Find ("TextFullscreen").GetComponent<Text> ().text);
			Assert.NotNull (opened.transform.Find ("ImageFullscreen").GetComponent<RawImage> ().texture);
			Assert.Null (shown ("Board"));
			Assert.Null (shared<RawImage> ("ImageDefault").texture);

			Camera.main.transform.LookAt (opened.transform.Find ("CloseFullscreen").position);
			// the panel's close buttons keep their own fill of 2 s
			run.cmd ("wait 2.3");
			Assert.False (opened.activeSelf);
			Assert.NotNull (shown ("Board"));
		}
	}

	[Fact]
	public void a_stick_hotspots_video_closes_it_at_its_loop ()
	{
		// Swapping the board's image for media_show's file makes the opened panel play a video
		// instead of showing a picture.
		using (Run run = tour (d => board ().image = d.medias.First (m => m._id == "media_show").file)) {
			run.cmd ("look 62.5 40", "wait 1");
			RenderHeads.Media.AVProVideo.MediaPlayer player = board ().opened.GetComponentInChildren<RenderHeads.Media.AVProVideo.MediaPlayer> ();
			Assert.True (player.is_playing);
			run.cmd ("video-end", "frames 2");
			Assert.False (board ().opened.activeSelf);
			Assert.False (player.is_playing);
			Assert.NotNull (shown ("Board"));
		}
	}

	[Fact]
	public void the_puzzle_navigates_only_once_both_inputs_stand_on_target ()
	{
		// input_left starts on its target (input_default 1); each press steps and wraps
		using (Run run = tour (d => d.inputs.First (i => i._id == "input_left").input_default = 1)) {
			run.cmd ("look 25 50", "wait 1", "frames 12");
			Assert.Equal (1, input ("input_left").input_value);
			// A press steps input_left from 1 to 0, off its target, so moving input_right onto its
			// target does not navigate yet.
			run.cmd ("look 37.5 60", "wait 0.75");
			Assert.Equal (0, input ("input_left").input_value);
			run.cmd ("look 62.5 60", "wait 0.75");
			Assert.Equal (1, input ("input_right").input_value);
			Assert.Equal ("media_hall", media ());
			// each shows its label, and the icon keeps icon_size 50 of 80 however often it is pressed
			Assert.NotNull (shown ("Right"));
			// icon_size 50 percent of the 80 size gives the 40 by 40 checked here, after three
			// presses.
			Assert.Equal (new Vector2 (40, 40), shown ("Left").transform.parent.Find ("Icon").GetComponent<RawImage> ().rectTransform.sizeDelta);
			// A third press wraps input_left from 0 back to 1. Both inputs now stand on target,
			// and the puzzle goes to media_show.
			run.cmd ("look 37.5 60", "wait 0.75");
			Assert.Equal ("media_show", media ());
		}
	}

	[Fact]
	public void an_input_without_a_destination_shows_an_empty_overlay ()
	{
		using (Run run = tour (d => input ("input_left").destination = null)) {
			// With its destination cleared, gazing at input_left still raises the overlay, but
			// with no text.
			run.cmd ("look 25 50", "wait 1", "frames 12", "look 37.5 60", "wait 0.2");
			Assert.Equal (string.Empty, Core.get_instance ().overlay_text);
			Assert.True (Core.get_instance ().overlay_visibility > 0);
		}
	}

	[Fact]
	public void an_action_opens_its_url ()
	{
		using (Run run = tour ()) {
			run.cmd ("look 87.5 50", "wait 1", "look 12.5 50", "wait 1");
			// Each gaze must open its action's URL exactly once, in gaze order: the call action
			// first, then the about page.
			Assert.Equal (new [] { "tel://+81-3-0000-0000", "http://127.0.0.1:8090/about" }, Application.opened_urls);
		}
	}

	[Fact]
	public void the_timeline_shows_at_show_start_and_presses_once_from_play_start_to_play_end ()
	{
		using (Run run = tour (d => {
			// stereo: each marker has a copy for each eye
			d.medias.First (m => m._id == "media_lobby").panoramic = "360_3d";
			ElsatorLink link = d.links.First (l => l._id == "link_lobby_to_hall");
			link.use_show_start = true;
			link.show_start = 1;
			// an input follows the same timeline
			ElsatorInput input = d.inputs.First (i => i._id == "input_left");
			input.media = d.medias.First (m => m._id == "media_lobby");
			input.use_show_start = true;
			input.show_start = 1;
			board ().use_play_start = true;
			board ().play_start = 1;
			board ().use_play_end = true;
			board ().play_end = 3;
		})) {
			// Before 1 s the link and input are hidden and the board is closed. After 2 s their
			// start of 1 s has passed and the board is open; 2 s later its play_end of 3 s has
			// closed it.
			Assert.Null (shown ("Hall"));
			Assert.Null (shown ("Left"));
			Assert.False (board ().opened.activeSelf);
			run.cmd ("wait 2");
			Assert.NotNull (shown ("Hall"));
			Assert.NotNull (shown ("Left"));
			Assert.True (board ().opened.activeSelf);
			run.cmd ("wait 2");
			Assert.False (board ().opened.activeSelf);
			Assert.NotNull (shown ("Board"));
		}
	}

	[Fact]
	public void a_generic_button_raises_its_event_with_itself ()
	{
		using (Run run = new Run ("elsator_home")) {
			object got = null;
			// The callback keeps whatever the event passes, so the test can check that it is the
			// button object itself.
			EventManager.get_instance ().add_callback ("on_generic", (data) => got = data);
			GameObject button = FocusButtonUtil.create_generic_button (new Vector3 (0, 0, 300), 0.3f, 100, "Textures/black", Vector3.one, "on_generic", "Go", 20);
			Assert.Equal ("Go", button.GetComponentInChildren<Text> ().text);
			Camera.main.transform.LookAt (button.transform.position);
			run.cmd ("wait 0.8");
			Assert.Same (button, got);
		}
	}
}
