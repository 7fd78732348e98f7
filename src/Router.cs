using UnityEngine;

/// <summary>
/// Scene routing; the method keeps the callers' spelling (nagivate).
/// </summary>
public class Router {
	private static Router instance = null;

	private Router () {
	}

	public static Router get_instance () {
		if (instance == null) {
			instance = new Router ();
		}
		return instance;
	}

	public void nagivate (string scene) {
		Debug.Log ("Router: " + scene);
		Application.LoadLevel (scene);
	}
}
