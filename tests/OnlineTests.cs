using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class OnlineTests
{
	static Action<JsonObject> settings (string cdn_url = null, string hash = "sample", bool editor = false)
	{
		Server.start ();
		return s => {
			s ["dynamic"] = !editor;
			s ["editor_mode"] = editor;
			s ["bundle_hash"] = hash;
			s ["cdn_url"] = cdn_url ?? Server.url;
			s ["api_url"] = Server.url;
		};
	}

	static bool tour_handed_on ()
	{
		return DataManager.get_instance ().initialize_started;
	}

	/// <summary>A splash start on a data folder that already holds that cache (null: none).</summary>
	static Run start_with_cache (Action<JsonObject> s, string cache, bool network = true)
	{
		Run run = new Run (null, s);
		if (cache != null) {
			File.WriteAllText (Path.Combine (run.data, "bundle.txt"), cache);
		}
		if (!network) {
			run.cmd ("network off");
		}
		run.host.start ("elsator_splash_movie");
		return run;
	}

	[Fact]
	public void a_dynamic_start_fetches_the_bundle_builds_the_tour_and_caches_it ()
	{
		using (Run run = new Run ("elsator_splash_movie", settings ())) {
			List<ElsatorMedia> bundled = DataManager.get_instance ().medias;
			run.until (tour_handed_on);
			Assert.NotSame (bundled, DataManager.get_instance ().medias);
			Assert.Equal (new [] { "Lobby", "Hall", "Show" }, DataManager.get_instance ().medias.Select (m => m.label));
			Assert.True (DataManager.get_instance ().initialized);
			// ensure_files finds the videos in StreamingAssets by the name they are played by: they stay local
			Assert.All (DataManager.get_instance ().files.Where (f => f.element == "video"), f => Assert.False (f.streaming));
			Assert.False (Core.get_instance ().is_offline ());
			Assert.Equal (File.ReadAllText (Path.Combine (Server.root, "bundles", "sample.json")), File.ReadAllText (Path.Combine (run.data, "bundle.txt")));
		}
	}

	[Fact]
	public void an_offline_start_loads_the_cache_of_the_last_fetch ()
	{
		Server.start ();
		// the cache, edited so that its tour tells from the bundled one
		string cache = File.ReadAllText (Path.Combine (Server.root, "bundles", "sample.json")).Replace ("\"Lobby\"", "\"Lobby (cached)\"");
		// the server is not there (port 1): the failed fetch marks the app offline, the hand-on loads the cache and keeps it
		using (Run run = start_with_cache (settings ("http://127.0.0.1:1"), cache)) {
			run.until (tour_handed_on);
			Assert.True (Core.get_instance ().is_offline ());
			Assert.Equal ("Lobby (cached)", DataManager.get_instance ().medias [0].label);
			Assert.Equal (cache, File.ReadAllText (Path.Combine (run.data, "bundle.txt")));
		}
		// no network: straight to the cache, at start
		using (Run run = start_with_cache (settings (), cache, false)) {
			Assert.Equal ("Lobby (cached)", DataManager.get_instance ().medias [0].label);
			Assert.Equal ("elsator_splash_movie", Application.loadedLevelName);
		}
		// no network and no cache: the bundled tour, and home
		using (Run run = start_with_cache (settings (), null, false)) {
			run.cmd ("frames 2");
			Assert.Equal ("Lobby", DataManager.get_instance ().medias [0].label);
			Assert.Equal ("elsator_home", Application.loadedLevelName);
			Assert.False (File.Exists (Path.Combine (run.data, "bundle.txt")));
		}
	}

	[Fact]
	public void the_editor_replaces_the_tour_by_qr_code ()
	{
		using (Run run = new Run ("elsator_home", settings (editor: true))) {
			List<ElsatorMedia> bundled = DataManager.get_instance ().medias;
			run.cmd ("scene cinema_1");
			// two parts: ignored, the code object stays
			run.cmd ("qrcode user:password", "frames 5");
			Assert.NotNull (GameObject.Find ("qrcode_object"));
			Assert.Same (bundled, DataManager.get_instance ().medias);
			Assert.False (ElsatorBundle.updating);

			run.cmd ("qrcode user:password:demo");
			run.until (() => !ElsatorBundle.updating);
			Assert.Null (GameObject.Find ("qrcode_object"));
			Assert.Equal ("Lobby (demo)", DataManager.get_instance ().medias.Single ().label);
			// the editor link to the first media, at 75/50
			GameObject link = run.host.find_control ("Lobby (demo)");
			Assert.NotNull (link);
			Assert.True ((run.host.marker_point (75, 50) - link.transform.position).magnitude < 1f);
		}
		using (Run run = new Run ("cinema_1", settings (editor: true))) {
			List<ElsatorMedia> bundled = DataManager.get_instance ().medias;
			run.cmd ("qrcode user:wrong:demo");
			for (int i = 0; i < 150 && !run.cmd ("wait 0.02").Contains ("get_latest failed: 401"); i++) {
			}
			// no callback on the refusal: nothing was handed to the tour
			Assert.False (DataManager.get_instance ().initialize_started);
			Assert.Same (bundled, DataManager.get_instance ().medias);
			Assert.Null (run.host.find_control ("Lobby"));
		}
	}
}
