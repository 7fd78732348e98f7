/*
 * One shared instance, created on the first get_instance call, reads, writes and checks whole text
 * files by relative name. Every call resolves the name afresh, while get_external_storage_path
 * passes through a field of Core instead.
 */
using UnityEngine;
using System.IO;

/// <summary>
/// Text files by name under the app's storage (Application.persistentDataPath).
/// </summary>
public class file_io_unity {
	private static file_io_unity instance = null;

	private file_io_unity () {
	}

	public static file_io_unity get_instance () {
		if (instance == null) {
			instance = new file_io_unity ();
		}
		return instance;
	}

	private string path (string name) {
		return Path.Combine (Application.persistentDataPath, name);
	}

	public void WriteText (string name, string text) {
		Directory.CreateDirectory (Path.GetDirectoryName (path (name)));
		File.WriteAllText (path (name), text);
	}

	public string ReadText (string name) {
		return File.ReadAllText (path (name));
	}

	public bool Exists (string name) {
		return File.Exists (path (name));
	}

	public string get_external_storage_path () {
		return Core.get_instance ().external_storage_path;
	}
}
