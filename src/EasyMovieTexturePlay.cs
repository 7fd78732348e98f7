/*
 * Puts a sphere at the origin and has the shared manager load and autoplay path onto it. It counts
 * frames and, after more than max of them, loads next_level.
 */
using UnityEngine;

public class EasyMovieTexturePlay : MonoBehaviour {
    public string path;
    public string next_level;
    int count = 0;
    /// <summary>
    /// The wait is in frames, not seconds: 200 frames is about 3.3 s at 60 fps.
    /// </summary>
    int max = 200;
	// Use this for initialization
	void Start () {
		GameObject screen_object = GameObject.CreatePrimitive(PrimitiveType.Sphere);
		screen_object.transform.position = new Vector3(0f, 0f, 0f);
		EasyMovieTextureManager.get_instance().load_and_play( path, true, true, screen_object);
    }
	
	// Update is called once per frame
	void Update () {
		count++;
		if(count > max){
			// Called on frame 201 and on each frame after it until the scene changes.
			Application.LoadLevel(next_level);
		}
	}
    void OnGUI() {
		GUILayout.Box(path);
		EasyMovieTextureManager.get_instance().on_gui();
	}
}
