using UnityEngine;
using System.Linq;

/// <summary>
/// A row of Levels/ElsatorSceneLevel, and the objects that level puts into the cinema: its prefab
/// (a Resources path, empty for none) under the root, and the video thumbnail maker.
/// </summary>
public class ElsatorSceneLevel {
	public int scene_level_id;
	public string prefab = string.Empty;

	private GameObject level_object;
	private VideoThumbnailRawImage _video_thumbnail_manager;

	/// <summary>
	/// Used when no row has the active id, so callers always get a level.
	/// </summary>
	private static ElsatorSceneLevel none = new ElsatorSceneLevel ();

	public ElsatorSceneLevel () {
	}

	public static ElsatorSceneLevel get_active () {
		int id = Core.get_instance ().active_elsator_scene_level_id;
		var levels = DataManager.get_instance ().scene_levels;
		ElsatorSceneLevel level = levels == null ? null : levels.FirstOrDefault (l => l.scene_level_id == id);
		return level ?? none;
	}

	public void apply (GameObject root, bool finder_mode = false) {
		destroy ();
		if (prefab == null || prefab == string.Empty) {
			return;
		}

		GameObject origin = Resources.Load (prefab) as GameObject;
		if (origin == null) {
			Debug.Log ("ElsatorSceneLevel: no prefab " + prefab);
			return;
		}
		level_object = GameObject.Instantiate (origin);
		level_object.transform.SetParent (root.transform, false);
		Debug.Log ("ElsatorSceneLevel: applied " + scene_level_id + " " + prefab);
	}

	public void destroy () {
		if (level_object != null) {
			GameObject.Destroy (level_object);
		}
		level_object = null;
	}

	/// <summary>
	/// Made on first use on a GameObject named "onPostExecute", the name the thumbnail plug-in
	/// answers to; made again after a scene load removed it.
	/// </summary>
	public VideoThumbnailRawImage video_thumbnail_manager {
		get {
			if (_video_thumbnail_manager == null) {
				_video_thumbnail_manager = new GameObject ("onPostExecute").AddComponent<VideoThumbnailRawImage> ();
			}
			return _video_thumbnail_manager;
		}
	}
}
