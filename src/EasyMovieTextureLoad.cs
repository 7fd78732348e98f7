/*
 * Queues three looping, autoplaying movies on new spheres. Each frame it waits for is_ready, then
 * stops and hides them all and switches scenes. While it waits, the manager's status box for each
 * movie is drawn.
 */
using UnityEngine;

public class EasyMovieTextureLoad : MonoBehaviour {
	void Start () {
        EasyMovieTextureManager.get_instance().load("Helicopter.mp4", true, true);
        EasyMovieTextureManager.get_instance().load("MerlinIntro.mp4", true, true);
        EasyMovieTextureManager.get_instance().load("Home.mp4", true, true);
    }

    void Update() {
        // If a movie's player sits in ERROR, this stays false and the scene never changes.
        if (EasyMovieTextureManager.get_instance().is_ready()) {
            EasyMovieTextureManager.get_instance().standby();
            Application.LoadLevel("EasyMovieTexturePlay1");
        }
    }

	void OnGUI() {
		EasyMovieTextureManager.get_instance().on_gui();
	}
}
