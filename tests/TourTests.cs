/*
 * Checks what DataManager reads from the bundled tour: field values, shared object references, the
 * order of before-brandings, and the media listed for the active folder. Most tests read the data
 * the home scene loads. One points Resources.root at a temporary copy of the level tables with
 * other brandings, and restores it in a finally so later tests read the bundle again.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class TourTests
{
	internal static ElsatorMedia media (string id)
	{
		return DataManager.get_instance ().medias.First (m => m._id == id);
	}

	static string[] ids (System.Collections.Generic.IEnumerable<ElsatorBase> list)
	{
		return list.Select (b => b._id).ToArray ();
	}

	[Fact]
	public void the_bundled_tour_starts_linked_to_shared_objects ()
	{
		using (Run run = new Run ("elsator_home")) {
			DataManager d = DataManager.get_instance ();
			Assert.True (d.initialized);
			Assert.Equal ("elsator_begin", d.template_levels.First (t => t.template_level_id == 1).scene_name);
			Assert.Empty (d.before_brandings);
			Assert.Equal (50f, Core.get_instance ().stereo_distance);

			// the reader's values land in the fields a subclass hides too
			ElsatorAction call = d.actions.First (a => a._id == "action_call");
			Assert.Equal (87.5f, call.offset_x_ratio);
			Assert.Equal (87.5f, ((ElsatorBase3d)call).offset_x_ratio);
			Assert.Equal (70f, ((ElsatorBase)call).size);
			ElsatorInput left = d.inputs.First (i => i._id == "input_left"), right = d.inputs.First (i => i._id == "input_right");
			Assert.Equal (50f, ((ElsatorBase)left).icon_size);
			Assert.Equal (60f, ((ElsatorBase3d)left).size);
			// a key the JSON lacks keeps the initializer
			Assert.Equal (0.8f, media ("media_lobby").music_volume);
			Assert.Equal (1f, media ("media_hall").music_volume);

			// references are the shared objects
			Assert.Same (media ("media_lobby"), d.hotspots [0].media);
			Assert.Same (d.files.First (f => f._id == "file_hotspot_picture"), d.hotspots [0].image);
			Assert.Same (d.hotspots [0].image, d.hotspots [1].image);
			Assert.Same (d.files.First (f => f._id == "file_icon_on"), left.icons [1]);
			Assert.Same (d.effects [0], left.effect_press);
			Assert.Same (d.files.First (f => f._id == "file_effect_click"), d.effects [0].audio0);
			Assert.Same (right, left.relative_inputs [0]);
			Assert.Same (left, right.relative_input);
			Assert.Same (media ("media_hall"), d.links.First (l => l._id == "link_lobby_to_hall").destination);
			// no destination: the next media
			Assert.Same (media ("media_show"), d.links.First (l => l._id == "link_hall_next").destination);
			Assert.Equal (new [] { "360_front", "360_back", "360_left", "360_right", "360_top", "360_bottom" }, media ("media_hall").renditions.Select (r => r.rendition_id));
			Assert.Empty (media ("media_lobby").renditions);
		}
	}

	[Fact]
	public void before_brandings_are_ordered_with_their_children_and_walked ()
	{
		// a copy of the level tables (all the home scene reads) with other brandings
		string from = Resources.root, root = Path.Combine (Path.GetTempPath (), "viewer_res_" + Guid.NewGuid ().ToString ("N"));
		Directory.CreateDirectory (Path.Combine (root, "Levels"));
		foreach (string f in Directory.GetFiles (Path.Combine (from, "Levels"))) {
			File.Copy (f, Path.Combine (root, "Levels", Path.GetFileName (f)));
		}
		// b0 is removed and left out. b1 and b2 follow their order of 1 then 2. Level 51 rows
		// become children while c2 at level 62 does not. b176's text 7 becomes the stereo
		// distance.
		File.WriteAllText (Path.Combine (root, "Levels", "Brandings.json"), "[{\"_id\":\"b2\",\"branding_level_id\":50,\"order\":2,\"template_level_id\":2},"
			+ "{\"_id\":\"b1\",\"branding_level_id\":50,\"order\":1,\"template_level_id\":1},{\"_id\":\"b0\",\"branding_level_id\":50,\"order\":0,\"removed\":true},"
			+ "{\"_id\":\"c1\",\"branding_level_id\":51,\"parent\":\"b1\"},{\"_id\":\"c2\",\"branding_level_id\":62,\"parent\":\"b1\"},{\"_id\":\"c3\",\"branding_level_id\":51,\"parent\":\"b2\"},"
			+ "{\"_id\":\"b107\",\"branding_level_id\":107,\"enable\":true},{\"_id\":\"b176\",\"branding_level_id\":176,\"text\":\"7\"}]");
		Resources.root = root;
		try {
			using (Run run = new Run ("elsator_home", s => s ["version_app"] = "2.5")) {
				Assert.Equal ("2.5", Core.get_instance ().version_app);
				DataManager d = DataManager.get_instance ();
				Assert.Equal (new [] { "b1", "b2" }, ids (d.before_brandings));
				ElsatorBranding b1 = d.before_brandings [0], b2 = d.before_brandings [1];
				Assert.Equal (new [] { "c1" }, ids (b1.children));
				Assert.Equal (new [] { "c3" }, ids (b2.children));
				Assert.Same (b2, b1.get_next ());
				Assert.Null (b2.get_next ());
				// settings and texts from the brandings, or their defaults
				Assert.True (Core.get_instance ().display_circle_by_default);
				Assert.True (Core.get_instance ().display_circle_center);
				Assert.Equal (7f, Core.get_instance ().stereo_distance);
				Assert.Equal ("Download {{total_download_size}} MB?", ElsatorBranding.get_text (88));
				// With false there is no default, so branding 88, absent from this table, gives an
				// empty string.
				Assert.Equal ("", ElsatorBranding.get_text (88, false));

				// start VR opens the first before-branding's scene; back walks them, then home
				run.cmd ("press on_start_vr", "frames 2");
				Assert.Equal ("elsator_begin", Application.loadedLevelName);
				Assert.Same (b1, ElsatorBranding.active_branding);
				// Back from b2 returns to b1, and back from b1 returns home, walking get_next's
				// order in reverse.
				b2.back ();
				run.cmd ("frames 2");
				Assert.Same (b1, ElsatorBranding.active_branding);
				b1.back ();
				run.cmd ("frames 2");
				Assert.Equal ("elsator_home", Application.loadedLevelName);
			}
		} finally {
			Resources.root = from;
			Directory.Delete (root, true);
		}
	}

	[Fact]
	public void medias_lists_the_active_folders_media ()
	{
		using (Run run = new Run ("elsator_home")) {
			DataManager d = DataManager.get_instance ();
			// Setting active_folder directly is all medias needs, since it filters by that folder.
			ElsatorFolder.active_folder = d.folders [0];
			Assert.Equal (new [] { "media_lobby", "media_hall" }, ids (ElsatorMedia.medias ()));
			// next wraps within the folder
			Assert.Same (media ("media_lobby"), media ("media_hall").get_next ());
			ElsatorFolder.active_folder = d.folders [1];
			Assert.Equal (new [] { "media_show", "media_stream", "media_stream_video" }, ids (ElsatorMedia.medias ()));
			// a media with no folder goes with the first folder only
			media ("media_show").folder = string.Empty;
			Assert.Equal (new [] { "media_stream", "media_stream_video" }, ids (ElsatorMedia.medias ()));
			ElsatorFolder.active_folder = d.folders [0];
			// With its folder cleared, media_show joins the first folder's list after lobby and
			// hall.
			Assert.Equal (new [] { "media_lobby", "media_hall", "media_show" }, ids (ElsatorMedia.medias ()));
		}
	}
}
