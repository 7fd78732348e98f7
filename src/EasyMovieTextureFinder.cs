/*
 * Browses the file system through a file_finder that starts from an empty path. ".." calls up(), a
 * directory button calls find() on that directory, and a file button plays the file on a new quad
 * through the shared manager. "finish" destroys the quad.
 */
using UnityEngine;

using System.IO;

public class EasyMovieTextureFinder : MonoBehaviour {
	private file_finder finder;

	GameObject screen_object;

	void Start () {
		finder = new file_finder(string.Empty);
	}

	void OnGUI() {
		if (GUILayout.Button("finish", GUILayout.Height(100))) {
			finish();
		}

		if (GUILayout.Button("..", GUILayout.Height(50))) {
			finder.up();
		}

		foreach(var sub_directory in finder.directories)
		{
			if (GUILayout.Button( System.IO.Path.GetFileName(sub_directory), GUILayout.Height(50))) {
				finder.find(sub_directory, true);
			}
			
		}
		foreach(var file in finder.files)
		{
			if (GUILayout.Button( System.IO.Path.GetFileName(file), GUILayout.Height(50))) {
				play("file://"+file );
			}
		}
	}

	private void play(string path){
		// Each play overwrites screen_object, so "finish" destroys only the latest quad.
		screen_object = GameObject.CreatePrimitive(PrimitiveType.Quad);
		screen_object.transform.position = new Vector3(0f, 0f, 0f);
		screen_object.transform.localScale = new Vector3(1.6f, 0.9f, 1f);
		EasyMovieTextureManager.get_instance().load_and_play( path, true, true, screen_object);
	}
	private void finish(){
		if(screen_object != null){
			Destroy(screen_object);
		}
	}
}
