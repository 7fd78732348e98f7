using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Parse;

/// <summary>
/// A movie shared on Parse: class "Movie" with title, s3_path (key in the S3 bucket), path (the URL
/// to play; when absent built from s3_path as s3_url/s3_bucket/s3_path) and mode (a VRType name;
/// when absent guessed from the path). Pages come newest first.
/// </summary>
public class Movie
{
	public static List<Movie> instances = new List<Movie> ();
	public static bool in_communication = false;

	private static int page_size = 10;
	private static bool at_end = false;

	public string object_id;
	public string title;
	public string path;
	public string s3_path;
	public string mode;

	private MovieUI ui_instance;

	private Movie (ParseObject o)
	{
		object_id = o.ObjectId;
		title = text (o, "title");
		s3_path = text (o, "s3_path") ?? string.Empty;
		path = text (o, "path");
		mode = text (o, "mode");
		if (path == null && s3_path != string.Empty) {
			Core core = Core.get_instance ();
			path = core.s3_url.TrimEnd ('/') + "/" + core.s3_bucket + "/" + s3_path;
		}
	}

	private static string text (ParseObject o, string key)
	{
		return o.ContainsKey (key) && o [key] != null ? o [key].ToString () : null;
	}

	/// <summary>
	/// Fetches the next page (or, with first_page, starts again from the newest) into instances,
	/// then calls callback on the main thread. A short page marks the end: later pages are not asked.
	/// </summary>
	public static void get_movies (Action callback, bool first_page)
	{
		if (first_page) {
			instances.Clear ();
			at_end = false;
		} else if (at_end || in_communication) {
			return;
		}
		in_communication = true;
		Debug.Log ("Movie: fetching from " + instances.Count);
		Task<IEnumerable<ParseObject>> task = ParseObject.GetQuery ("Movie").OrderByDescending ("createdAt")
			.Skip (instances.Count).Limit (page_size).FindAsync ();
		GameObject poller = new GameObject ("Movie.get_movies");
		poller.AddComponent<FetchPoller> ().StartCoroutine (wait (task, callback, poller));
	}

	private static IEnumerator wait (Task<IEnumerable<ParseObject>> task, Action callback, GameObject poller)
	{
		// A page takes a frame at least, as over the network: the loading object shows meanwhile.
		do {
			yield return null;
		} while (!task.IsCompleted);
		GameObject.Destroy (poller);
		in_communication = false;
		if (task.IsFaulted || task.IsCanceled) {
			Debug.Log ("Movie: fetch failed: " + task.Exception);
			at_end = true;
		} else {
			List<ParseObject> found = task.Result.ToList ();
			at_end = found.Count < page_size;
			foreach (ParseObject o in found) {
				if (!instances.Any (m => m.object_id == o.ObjectId)) {
					instances.Add (new Movie (o));
				}
			}
			Debug.Log ("Movie: " + found.Count + " fetched, " + instances.Count + " in all");
		}
		if (callback != null) {
			callback ();
		}
	}

	/// <summary>
	/// Runs get_movies' wait in the scene, so the callback comes in a frame.
	/// </summary>
	private class FetchPoller : MonoBehaviour
	{
	}

	public VRUtils.VRType get_mode ()
	{
		if (!string.IsNullOrEmpty (mode)) {
			return VRUtils.get_vr_mode_from_string (mode);
		}
		return VRUtils.classify (null, path ?? string.Empty);
	}

	/// <summary>
	/// An absolute http, https or file URL.
	/// </summary>
	public bool check_valid_url ()
	{
		Uri uri;
		return Uri.TryCreate (path, UriKind.Absolute, out uri) &&
			(uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeFile);
	}

	public MovieUI get_ui_instance ()
	{
		if (ui_instance == null) {
			ui_instance = new MovieUI (this);
		}
		return ui_instance;
	}
}
