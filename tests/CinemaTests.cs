using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using Xunit;

public class CinemaTests
{
	static GameObject[] screens ()
	{
		return elsator_cinema.active.roll_object.transform.Cast<Transform> ().Select (t => t.gameObject).ToArray ();
	}

	static int named (string name)
	{
		return Engine.objects ().Count (o => o.name == name);
	}

	static string[] markers ()
	{
		return elsator_cinema.active.root_object.transform.Cast<Transform> ().Select (t => t.name).Where (n => n.StartsWith ("FocusButton")).ToArray ();
	}

	[Fact]
	public void start_vr_from_home_shows_the_first_media_in_the_cinema ()
	{
		using (Run run = new Run ("elsator_home")) {
			run.cmd ("press on_start_vr", "frames 8");
			Assert.Equal ("cinema_1", Application.loadedLevelName);
			GameObject[] s = screens ();
			Assert.Equal (new [] { "sphere(Clone)", "sphere(Clone)" }, s.Select (o => o.name));
			Assert.Equal (new [] { 20, 21 }, s.Select (o => o.layer));
			Assert.Equal (6000f, s [0].transform.localScale.x);
			Material left = s [0].GetComponent<Renderer> ().sharedMaterial;
			Assert.Equal ("f28d249b1474f722", left.mainTexture.name);
			Assert.Same (left, s [1].GetComponent<Renderer> ().sharedMaterial);
			// turned by offset_y 30; its 2 hotspots, 2 links and 2 actions under the root
			Assert.Equal (60f, elsator_cinema.active.root_object.transform.eulerAngles.y, 3);
			Assert.Equal (6, markers ().Length);
			AudioSource music = GameObject.Find ("music").GetComponent<AudioSource> ();
			Assert.Equal ("8d5134beae65447f", music.clip.name);
			Assert.True (music.isPlaying);

			// home again stops the kept music and forgets what was chosen; a second start plays it again
			run.cmd ("press on_home", "frames 2");
			Assert.Equal ("elsator_home", Application.loadedLevelName);
			Assert.False (music.isPlaying);
			Assert.Equal (0, Core.get_instance ().active_elsator_scene_level_id);
			run.cmd ("press on_start_vr", "frames 8");
			Assert.True (music.isPlaying);
		}
	}

	[Fact]
	public void each_media_reloads_the_cinema_with_its_screens_and_one_music ()
	{
		using (Run run = new Run ("elsator_home")) {
			run.cmd ("press on_start_vr", "frames 3");
			ElsatorMedia hall = TourTests.media ("media_hall");
			hall.navigate ();
			run.cmd ("frames 3");
			GameObject[] s = screens ();
			Assert.Equal (new [] { "spherical_box(Clone)", "spherical_box(Clone)" }, s.Select (o => o.name));
			Assert.Equal (60f, s [0].transform.localScale.x);
			foreach (GameObject screen in s) {
				foreach (ElsatorFile r in hall.renditions) {
					Assert.Equal (r.hash, screen.transform.Find (r.rendition_id).GetComponent<Renderer> ().sharedMaterial.mainTexture.name);
				}
			}

			// a video: a player on the left screen, the right one sharing its material, four channels of sound
			TourTests.media ("media_show").navigate ();
			run.cmd ("frames 3");
			s = screens ();
			Assert.NotNull (s [0].GetComponent<MediaPlayer> ());
			Assert.Same (s [0].GetComponent<Renderer> ().sharedMaterial, s [1].GetComponent<Renderer> ().sharedMaterial);
			Assert.Equal (4, Engine.objects ().Count (o => o.name.StartsWith ("spatial_") && o.name.EndsWith ("_object")));

			TourTests.media ("media_lobby").navigate ();
			run.cmd ("frames 3");
			Assert.Equal (2, screens ().Length);
			Assert.Equal (1, named ("music"));
		}
	}

	[Fact]
	public void without_reload_the_media_changes_in_place_and_its_log_is_stored ()
	{
		using (Run run = new Run ("elsator_home")) {
			run.cmd ("press on_start_vr", "frames 8");
			elsator_cinema cinema = elsator_cinema.active;
			ElsatorBranding.get (101).enable = false;
			TourTests.media ("media_hall").navigate ();
			run.cmd ("frames 8");
			Assert.Same (cinema, elsator_cinema.active);
			Assert.Equal (new [] { "spherical_box(Clone)", "spherical_box(Clone)" }, screens ().Select (o => o.name));
			// the hall's 2 links and 2 inputs, none of the lobby's markers
			Assert.Equal (new [] { "FocusButtonElsatorLink(Clone)", "FocusButtonElsatorLink(Clone)", "FocusButtonElsatorInput(Clone)", "FocusButtonElsatorInput(Clone)" }, markers ());
			Assert.Equal (1, named ("shared_hotspot"));
			Assert.Equal (1, named ("music"));

			// the lobby's viewing log was stored when it ended
			JsonNode log = JsonNode.Parse (File.ReadAllText (Directory.GetFiles (run.data, "log_*.json").Single ()));
			Assert.Equal ("media_lobby", (string)log ["media_id"]);
			Assert.NotEmpty (log ["samples"].AsArray ());
		}
	}
}
