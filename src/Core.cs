using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The app's shared state. The first get_instance starts the app: the settings (public fields of
/// the same names, read from Resources/Settings.json or the file $VIEWER_SETTINGS names), the
/// stored settings (PlayerPrefs), the level tables and, for bundled content, the tour.
/// </summary>
public class Core {
	// settings
	public string app_id = string.Empty;
	public string version_app = string.Empty;
	public string platform = "cardboard";
	public bool dynamic = false;
	public bool editor_mode = false;
	public string bundle_hash = string.Empty;
	public string cdn_url = string.Empty;
	public string api_url = string.Empty;
	public string s3_bucket = string.Empty;
	public string s3_url = string.Empty;
	public string s3_region = string.Empty;
	public string parse_application_id = string.Empty;
	public string parse_dotnet_key = string.Empty;
	public string external_storage_path = string.Empty;

	// stored settings (save_storable)
	public float fov = 90f;
	public bool use_distortion_correction = VRUtils.is_support_distortion_correction ();
	public bool use_sticky_screen = false;
	public VRUtils.VRHeadTrakingMode headtracking_mode = VRUtils.VRHeadTrakingMode.Rich;
	public string current_finder_path = string.Empty;

	// set by ElsatorBundle when the bundle fetch fails
	public bool offline = false;

	// from brandings 106, 107, 176
	public bool display_circle_by_default = true;
	public bool display_circle_center = false;
	public float stereo_distance = 0;

	public CacheFileManager cache_file_manager = CacheFileManager.get_instance ();
	public FocusButtonBehaviour focus_behaviour = null;

	// what is to be played
	public string active_movie_path = string.Empty;
	public VRUtils.VRType active_player_mode = VRUtils.VRType.Spherical;
	public bool active_shared_movie = false;
	public int active_elsator_scene_level_id = 0;
	public string active_feedback_text = string.Empty;
	public file_finder active_file_finder = null;
	public ElsatorCategory active_category = new ElsatorCategory ();

	// the shared hotspot panels (init_hotspot) and the gaze overlay
	public float hotspot_visiblity = 0;
	public HotspotAudioBehaviour active_hotspot_audio = null;
	public List<HotspotRawimageBehaviour> active_hotspot_rawimages = new List<HotspotRawimageBehaviour> ();
	public List<HotspotVideoBehaviour> active_hotspot_videos = new List<HotspotVideoBehaviour> ();
	public List<HotspotTextBehaviour> active_hotspot_texts = new List<HotspotTextBehaviour> ();
	public string overlay_text = string.Empty;
	public float overlay_visibility = 0;

	private GameObject hotspot_object = null;

	private static Core instance = null;

	private Core () {
	}

	public static Core get_instance () {
		if (instance == null) {
			instance = simple_json.JsonFill.create<Core> (read_settings ()) ?? new Core ();
			instance.start ();
		}
		return instance;
	}

	private static string read_settings () {
		string path = Environment.GetEnvironmentVariable ("VIEWER_SETTINGS");
		if (!string.IsNullOrEmpty (path)) {
			return File.ReadAllText (path);
		}
		TextAsset asset = Resources.Load ("Settings") as TextAsset;
		return asset == null ? null : asset.text;
	}

	private void start () {
		if (external_storage_path == string.Empty) {
			external_storage_path = Path.Combine (Application.persistentDataPath, "external");
		}
		Directory.CreateDirectory (external_storage_path);
		current_finder_path = external_storage_path;
		load_storable ();
		Debug.Log ("Core: " + app_id + " " + version_app + " " + platform + (dynamic ? " dynamic" : " bundled") + (editor_mode ? " editor" : ""));

		// A dynamic build starts on the bundled tour too: the splash reads its brandings before
		// update_data fetches the bundle that replaces it.
		DataManager.get_instance ().init ();
		DataManager.get_instance ().init_customizes ();
		ParseUtils.get_instance ();
	}

	public bool is_dynamic () {
		return dynamic;
	}

	public bool is_editor_mode () {
		return editor_mode;
	}

	public bool is_gearvr () {
		return platform == "gearvr";
	}

	public bool is_vive () {
		return platform == "vive";
	}

	public bool is_offline () {
		return offline;
	}

	public string get_cdn_url () {
		return cdn_url;
	}

	public string streaming_assets_path {
		get { return Application.streamingAssetsPath; }
	}

	/// <summary>
	/// Videos play from external storage when the app's folder is there (&lt;external&gt;/&lt;app_id&gt;).
	/// </summary>
	public bool has_external_storage () {
		return app_id != string.Empty && Directory.Exists (Path.Combine (external_storage_path, app_id));
	}

	/// <summary>
	/// Dynamic content: fetches the bundle of the settings (or falls back to the cache).
	/// </summary>
	public void update_data () {
		ElsatorBundle.update_with_using_cache (bundle_hash);
	}

	public void to_home (bool reload) {
		Debug.Log ("to_home " + reload);
		Router.get_instance ().nagivate ("elsator_home");
	}

	/// <summary>
	/// Home starts afresh: nothing chosen to play, no hotspot shown.
	/// </summary>
	public void reset_settings () {
		active_movie_path = string.Empty;
		active_player_mode = VRUtils.VRType.Spherical;
		active_shared_movie = false;
		active_elsator_scene_level_id = 0;
		reset_link_and_hotspot ();
	}

	public void reset_link_and_hotspot () {
		if (active_hotspot_audio != null) {
			active_hotspot_audio.clear ();
		}
		foreach (HotspotRawimageBehaviour behaviour in active_hotspot_rawimages) {
			if (behaviour != null) {
				behaviour.hotspot = null;
			}
		}
		foreach (HotspotVideoBehaviour behaviour in active_hotspot_videos) {
			if (behaviour != null) {
				behaviour.clear ();
			}
		}
		foreach (HotspotTextBehaviour behaviour in active_hotspot_texts) {
			if (behaviour != null) {
				behaviour.hotspot = null;
			}
		}
		hotspot_visiblity = 0;
		overlay_text = string.Empty;
		overlay_visibility = 0;
	}

	/// <summary>
	/// The shared panels for non-stick hotspots, once per cinema scene: a Prefabs/StickHotspot
	/// held in front of the head (they go with the view while the hotspot is gazed); any gaze
	/// button on them hides them.
	/// </summary>
	public void init_hotspot () {
		if (hotspot_object != null) {
			return;
		}
		GameObject prefab = Resources.Load ("Prefabs/StickHotspot") as GameObject;
		hotspot_object = GameObject.Instantiate (prefab);
		hotspot_object.name = "shared_hotspot";
		if (Camera.main != null) {
			hotspot_object.transform.SetParent (Camera.main.transform);
			hotspot_object.transform.localPosition = new Vector3 (0, 0, 400);
			hotspot_object.transform.LookAt (Camera.main.transform.position);
		}
		active_hotspot_audio = hotspot_object.GetComponent<HotspotAudioBehaviour> ();
		active_hotspot_rawimages = new List<HotspotRawimageBehaviour> (hotspot_object.GetComponentsInChildren<HotspotRawimageBehaviour> ());
		active_hotspot_videos = new List<HotspotVideoBehaviour> (hotspot_object.GetComponentsInChildren<HotspotVideoBehaviour> ());
		active_hotspot_texts = new List<HotspotTextBehaviour> (hotspot_object.GetComponentsInChildren<HotspotTextBehaviour> ());
		foreach (FocusButtonBehaviour button in hotspot_object.GetComponentsInChildren<FocusButtonBehaviour> ()) {
			button.on_pressed_action = (go) => {
				hotspot_visiblity = 0;
			};
		}
	}

	public void update_fov (float delta) {
		fov += delta;
	}

	/// <summary>
	/// Hands the mode of the movie to play on to the player scenes (they read active_player_mode).
	/// </summary>
	public void sync_player_mode () {
		Debug.Log ("sync_player_mode: " + active_player_mode + " " + active_movie_path);
	}

	public void save_storable () {
		PlayerPrefs.SetFloat ("fov", fov);
		PlayerPrefs.SetInt ("use_distortion_correction", use_distortion_correction ? 1 : 0);
		PlayerPrefs.SetInt ("use_sticky_screen", use_sticky_screen ? 1 : 0);
		PlayerPrefs.SetInt ("headtracking_mode", (int)headtracking_mode);
		PlayerPrefs.SetString ("current_finder_path", current_finder_path);
		PlayerPrefs.Save ();
	}

	private void load_storable () {
		fov = PlayerPrefs.GetFloat ("fov", fov);
		use_distortion_correction = PlayerPrefs.GetInt ("use_distortion_correction", use_distortion_correction ? 1 : 0) == 1;
		use_sticky_screen = PlayerPrefs.GetInt ("use_sticky_screen", use_sticky_screen ? 1 : 0) == 1;
		headtracking_mode = (VRUtils.VRHeadTrakingMode)PlayerPrefs.GetInt ("headtracking_mode", (int)headtracking_mode);
		current_finder_path = PlayerPrefs.GetString ("current_finder_path", current_finder_path);
	}
}
