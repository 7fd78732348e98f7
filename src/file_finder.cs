using UnityEngine;
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Lists the files that pass a filter and the sub folders of one folder, both sorted by full path.
/// The static current_path is the folder every finder opens; it starts at external storage.
/// </summary>
public class file_finder
{
	private static string _current_path = null;

	/// <summary>
	/// Empty, or a folder that is gone, reads as external storage.
	/// </summary>
	public static string current_path {
		get {
			if (string.IsNullOrEmpty (_current_path) || !Directory.Exists (_current_path)) {
				_current_path = file_io_unity.get_instance ().get_external_storage_path ();
			}
			return _current_path;
		}
		set {
			_current_path = value;
		}
	}

	public string path;
	public List<string> files = new List<string> ();
	public List<string> directories = new List<string> ();

	/// <summary>
	/// Extensions without "*." or ".", matched case-sensitively (as the finder scene tells videos
	/// from folders); empty passes every file.
	/// </summary>
	private List<string> extensions;

	/// <summary>
	/// filter: "" (every file), "*.mp4", or "avi,mp4,3gp,...". Lists current_path at once.
	/// </summary>
	public file_finder (string filter)
	{
		extensions = (filter ?? string.Empty).Split (',')
			.Select (e => e.Trim ().TrimStart ('*').TrimStart ('.'))
			.Where (e => e != string.Empty).ToList ();
		path = current_path;
		find (path, true);
	}

	/// <summary>
	/// name_or_path: a name in the listed folder, "..", or a full path. With move true the folder
	/// also becomes the static current_path (what up() and the next finder start from); with false
	/// only this finder's lists show it. A name that is no folder changes nothing.
	/// </summary>
	public void find (string name_or_path, bool move)
	{
		string target = Path.GetFullPath (Path.Combine (path, name_or_path));
		if (!Directory.Exists (target)) {
			Debug.Log ("file_finder: no folder " + target);
			return;
		}
		path = target;
		if (move) {
			current_path = path;
		}
		files = Directory.GetFiles (path).Where (is_match).OrderBy (f => f, StringComparer.OrdinalIgnoreCase).ToList ();
		directories = Directory.GetDirectories (path).OrderBy (d => d, StringComparer.OrdinalIgnoreCase).ToList ();
		Debug.Log ("file_finder: " + path + " " + files.Count + " files, " + directories.Count + " directories");
	}

	public void up ()
	{
		find ("..", true);
	}

	public string get_full_path (string name)
	{
		return Path.Combine (path, name);
	}

	private bool is_match (string file)
	{
		return extensions.Count == 0 || extensions.Contains (Path.GetExtension (file).TrimStart ('.'));
	}
}
