/*
 * Checks the scenes that use the Parse store, which the tests see as parse.json in the run's data
 * folder. add_movies writes Movie rows into that file, before a run or during one, and parse_file
 * reads it back. The tests check what saving feedback writes, and how the shared list pages,
 * orders and filters movies. The last test clears the key to show that the shared scene then does
 * nothing.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ParseTests
{
	static JsonObject parse_file (Run run)
	{
		return JsonNode.Parse (File.ReadAllText (Path.Combine (run.data, "parse.json"))).AsObject ();
	}

	/// <summary>Adds Movie from..from+count-1 to the Parse file, each newer than the one before;
	/// Movie 5's path is no URL, Movie 7 has only an S3 key and the mode TopBottom.</summary>
	static void add_movies (Run run, int from, int count)
	{
		string file = Path.Combine (run.data, "parse.json");
		Directory.CreateDirectory (run.data);
		// An existing file is extended rather than replaced, so a call made during a run adds to
		// the rows already there.
		JsonObject store = File.Exists (file) ? parse_file (run) : new JsonObject ();
		JsonArray table = store ["Movie"] as JsonArray ?? new JsonArray ();
		store ["Movie"] = table;
		for (int i = from; i < from + count; i++) {
			// createdAt grows with i (10:00, 10:01, and so on), so a larger i is newer and is
			// listed first.
			JsonObject row = new JsonObject { ["objectId"] = "m" + i, ["createdAt"] = "2024-01-01T10:" + i.ToString ("00") + ":00Z", ["title"] = "Movie " + i };
			if (i == 7) {
				row ["s3_path"] = "movies/seven.mp4";
				row ["mode"] = "TopBottom";
			} else {
				row ["path"] = i == 5 ? "not a url" : "http://127.0.0.1:8090/files/m" + i + ".mp4";
			}
			table.Add (row);
		}
		File.WriteAllText (file, store.ToJsonString ());
	}

	static List<string> rows ()
	{
		List<string> titles = new List<string> ();
		foreach (Transform row in GameObject.Find ("shared_list").transform) {
			titles.Add (row.GetComponent<Text> ().text);
		}
		return titles;
	}

	[Fact]
	public void feedback_is_saved_and_confirmed_and_empty_text_is_ignored ()
	{
		using (Run run = new Run ("elsator_feedback")) {
			// Sending with empty text leaves the button up, shows no loading and writes no
			// Feedback table.
			run.cmd ("press on_feedback_send", "frames 2");
			Assert.NotNull (GameObject.Find ("on_feedback_send"));
			Assert.Null (GameObject.Find ("loading"));
			Assert.Null (parse_file (run) ["Feedback"]);

			run.cmd ("text feedback_text Great tour", "press on_feedback_send");
			Assert.NotNull (GameObject.Find ("loading"));
			Assert.Null (GameObject.Find ("on_feedback_send"));
			JsonObject saved = parse_file (run);
			JsonNode row = Assert.Single (saved ["Feedback"].AsArray ());
			Assert.Equal ("Great tour", (string)row ["message"]);
			Assert.False ((bool)row ["fixed"]);
			// The feedback row refers to the installation row that the same run saved.
			Assert.Equal ((string)saved ["_Installation"] [0] ["objectId"], (string)row ["installation"] ["objectId"]);

			// Three frames are too soon to move on; after about a second, the completed scene
			// shows the text that was sent.
			run.cmd ("frames 3");
			Assert.Equal ("elsator_feedback", Application.loadedLevelName);
			run.cmd ("wait 1.1", "frames 2");
			Assert.Equal ("elsator_feedback_completed", Application.loadedLevelName);
			Assert.Equal ("Great tour", GameObject.Find ("feedback_result_text").GetComponent<Text> ().text);
		}
	}

	[Fact]
	public void the_shared_list_fills_page_by_page_without_duplicates_and_an_item_opens_the_cinema ()
	{
		using (Run run = new Run (null)) {
			add_movies (run, 0, 13);
			run.host.start ("elsator_shared");
			Assert.Empty (rows ());
			Assert.NotNull (GameObject.Find ("loading"));
			List<int> counts = new List<int> { 0 };
			for (int i = 0; i < 12; i++) {
				run.cmd ("frames 1");
				if (rows ().Count != counts.Last ()) {
					counts.Add (rows ().Count);
					if (counts.Count == 2) {
						// a movie shared meanwhile shifts the next page by one: the overlap is not listed twice
						add_movies (run, 13, 1);
					}
				}
			}
			// ten a page, newest first, the invalid URL skipped
			Assert.Equal (new [] { 0, 9, 12 }, counts);
			Assert.Equal (Enumerable.Range (0, 13).Reverse ().Where (i => i != 5).Select (i => "Movie " + i), rows ());
			Assert.Null (GameObject.Find ("loading"));

			run.cmd ("press Movie 7", "frames 2");
			Core core = Core.get_instance ();
			Assert.Equal ("cinema", Application.loadedLevelName);
			// Movie 7 has only an S3 key, so its path is built from the configured URL and bucket.
			Assert.Equal (core.s3_url + "/" + core.s3_bucket + "/movies/seven.mp4", core.active_movie_path);
			Assert.Equal (VRUtils.VRType.TopBottom, core.active_player_mode);
			Assert.True (core.active_shared_movie);
			// the movie player scene is not the tour's cinema: no tour media shows
			Assert.Null (GameObject.Find ("root_object"));
		}
	}

	[Fact]
	public void without_parse_keys_the_shared_scene_does_nothing ()
	{
		// With an empty parse_dotnet_key no row appears, and the press leaves the scene where it
		// was.
		using (Run run = new Run (null, s => s ["parse_dotnet_key"] = "")) {
			add_movies (run, 0, 13);
			run.host.start ("elsator_shared");
			run.cmd ("frames 5", "press on_shared_item", "frames 2");
			Assert.Empty (rows ());
			Assert.Equal ("elsator_shared", Application.loadedLevelName);
		}
	}
}
