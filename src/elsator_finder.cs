/*
 * File browser that lists a ".." row, then files, then directories as prefab rows stacked under
 * contents_parent. on_start restores the last path from Core, then init builds a video-filtered
 * file_finder and the first list. Clicking a row raises "on_file_object". A video row is played by
 * raising "on_path_changed" with its full path. Any other row is passed to the finder, the new
 * path is saved in Core and the list is rebuilt. Each rebuild also replaces the movies in Core's
 * active category.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class elsator_finder:elsator_base
{
	public GameObject contents_parent;
	private GameObject on_file_object_original;
	private Text current_path_text;
	GameObject onPostExecute;
	VideoThumbnailRawImage video_thumbnail_manager;

	/// <summary>
	/// Running total of row offsets, reset to zero by each update_list.
	/// </summary>
	private float height;
	/// <summary>
	/// Row pitch in UI units; one offset is added before each row is placed.
	/// </summary>
	private float offset = 80;

	public elsator_finder ()
	{
	}

	public override void on_awake ()
	{
		base.on_awake ();

		EventManager.get_instance ().add_callback ("on_file_object", on_file_object);
		// The prefab is loaded in on_awake so it is ready before on_start builds the first list.
		on_file_object_original = Resources.Load ("Prefabs/list/list_items/on_file_object") as GameObject;
	}

	public override void on_start ()
	{
		// Restores the static finder path saved in Core before the path label and list are built.
		file_finder.current_path = Core.get_instance ().current_finder_path;

		current_path_text = GameObject.Find ("current_path_text").GetComponent<Text> ();
		update_path_text ();

		init ();
	}

	private void init ()
	{
		GameObject result = new GameObject ("onPostExecute");
		video_thumbnail_manager = result.AddComponent<VideoThumbnailRawImage> ();

		Core.get_instance ().active_file_finder = new file_finder ("avi,mp4,3gp,ts,webm,mkv,flv,f4v");
		update_list ();
	}

	private void on_file_object (object data)
	{
		GameObject movie_gameobject = data as GameObject; 
		Transform text = movie_gameobject.transform.Find ("Text");
		Transform raw_image = movie_gameobject.transform.Find ("RawImage");
		var name = text.gameObject.GetComponent<Text> ().text;
		// A name counts as a video if it ends with one of these extensions; anything else is
		// opened as a directory, including "..".
		if (
			name.EndsWith (".mp4") ||
			name.EndsWith (".3gp") || 
			name.EndsWith (".ts") ||
			name.EndsWith (".webm") || 
			name.EndsWith (".mkv") || 
			name.EndsWith (".f4v") || 
			name.EndsWith (".avi") || 
			name.EndsWith (".flv")) { 
			play (Core.get_instance().active_file_finder.get_full_path (name));
		} else {
			// Names that lack a video extension, ".." included, go to the finder; the resulting
			// static path is then stored in Core and persisted.
			Core.get_instance ().active_file_finder.find (name, true);
			Core.get_instance ().current_finder_path = file_finder.current_path;
			Core.get_instance ().save_storable ();
			update_list ();
		}
		// Runs in both branches, so the label follows every click.
		update_path_text ();
	}

	private void play (string path)
	{
		EventManager.get_instance ().execute ("on_path_changed", path);
	}

	private void update_list ()
	{
		// The active category is refilled below, so it holds only the current directory's files.
		Core.get_instance ().active_category.movies.Clear ();

		height = 0;
		clear_files_and_directories ();
		// ".." is always the first row, even at the top level.
		add_file_or_directory ("..");
		foreach (string f in Core.get_instance().active_file_finder.files) {
			add_file_or_directory (Path.GetFileName (f));

			// The movie gets the full path f, while its row shows only the file name.
			var movie = new ElsatorMovie(f);
			Core.get_instance ().active_category.movies.Add (movie);
		}
		foreach (string d in Core.get_instance().active_file_finder.directories) {
			add_file_or_directory (Path.GetFileName (d));
		}
		update_contents_height ();
	}

	private void clear_files_and_directories ()
	{
		foreach (Transform child in contents_parent.transform) {
			GameObject.Destroy (child.gameObject);
		}
	}

	private void add_file_or_directory (string path)
	{
		// Height grows before the row is placed, so the first row sits at -80, the second at -160,
		// and after n rows height is 80·n.
		height += offset;
		var on_file_object = GameObject.Instantiate (on_file_object_original);
		on_file_object.name = "on_file_object";
		on_file_object.transform.SetParent (contents_parent.transform);
		on_file_object.transform.localPosition = new Vector3 (0, -height, 0);
		on_file_object.transform.localScale = Vector3.one;
		Transform text = on_file_object.transform.Find ("Text");
		text.gameObject.GetComponent<Text> ().text = path;
		// This extension list must match the one in on_file_object, or rows would get thumbnails
		// but open as directories, or the reverse.
		if (path.EndsWith (".mp4") || 
			path.EndsWith (".3gp")|| 
			path.EndsWith (".ts") || 
			path.EndsWith (".webm") || 
			path.EndsWith (".mkv") || 
			path.EndsWith (".avi") || 
			path.EndsWith (".f4v") || 
			path.EndsWith (".flv")) { 
			var video_raw_image = on_file_object.transform.Find ("RawImage").gameObject;
			RawImage image = video_raw_image.GetComponent<RawImage> ();
			// A play icon is set on the row before load_thumbnail is handed the same RawImage
			// object.
			image.texture = Resources.Load ("Textures/filtered/android_icons/ic_action_play_over_video") as Texture2D;
			video_thumbnail_manager.load_thumbnail (
				Core.get_instance().active_file_finder.get_full_path (path),
				video_raw_image,
				null
			);
		}
	}

	private void update_contents_height ()
	{
		RectTransform rect_transform = contents_parent.GetComponent<RectTransform> ();
		// One extra offset is added below the last row. For example, ".." plus three entries gives
		// height 320 and a content height of 400. The width is fixed at 500.
		rect_transform.sizeDelta = new Vector2 (500, height + offset);
	}

	private void update_path_text ()
	{
		// The click callback is registered in on_awake, before on_start assigns this label, so it
		// may still be null.
		if (current_path_text != null) {
			current_path_text.text = file_finder.current_path;
		} 
	}
}
