/*
 * Represents one media item: a background image or video with its audio, music and spatial audio,
 * plus the hotspots, links, actions and inputs that DataManager ties to it through their media
 * field. The static start clears the active media, takes the lowest-order media of the current
 * folder, and routes through a dialog, a download screen, a before-branding or directly into
 * navigate. navigate records the media in static active_media, pushes its contents path and VR
 * type into Core, and either loads cinema_1 or reapplies the running cinema. init builds audio and
 * flags markers, create_markers builds one flagged marker per call, and on_update drives them by
 * cinema time.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using RenderHeads.Media.AVProVideo;
using Parse;
using System.IO;

public class ElsatorMedia : ElsatorBase {
	public string user = string.Empty;
	public string project = string.Empty;
	public string element = "image";
	public string thumbnail_path = string.Empty;
	public string contents_path = string.Empty;
	public int order = 0;
	public bool streaming = false;
	public bool use_label = true;
	public string label = string.Empty;
	public string vrtype = string.Empty;
	public string geometry = "default";
	public string panoramic = "360";
	public string folder = string.Empty;
	/// <summary>
	/// Prefix that get_contents_path puts before non-streaming image names. Its trailing slash
	/// means Path.Combine adds no separator.
	/// </summary>
	private string resource_path = "files/nofilter/";

	public string audio_thumbnail_path = string.Empty;
	public string audio_contents_path = string.Empty;
	public bool audio_streaming = false;
	public bool audio_spatial = false;

	public string music_thumbnail_path = string.Empty;
	public string music_contents_path = string.Empty;
	public bool music_streaming = false;
	public bool music_loop = true;
	public bool music_spatial = false;
	public float music_volume = 1f;

	public bool enable_next = true;
	public float offset_y = 0;

	public string transition = "none";

	public bool visibile_in_home = false;

	public int timeout = 0;

	public float roll;
	public float pitch;
	public float yaw;

	public List<ElsatorFile> renditions = new List<ElsatorFile>();

	/// <summary>
	/// Shared by all instances. start and navigate set active_media, navigate moves the old value
	/// into previous_active_media, and clear destroys the current one.
	/// </summary>
	public static ElsatorMedia active_media = null;
	public static ElsatorMedia previous_active_media = null;
	public static List<string> played_audios = new List<string>();

	/// <summary>
	/// Set by init and cleared by destroy or by a create_markers call that finds no flagged marker.
	/// While it is true, on_update does not update markers.
	/// </summary>
	private bool should_create = false;

	private ElsatorLink next_link;
	private MediaPlayer active_media_player;
	private GameObject audio_object;
	private float spatial_blend_weight;
	private AudioSource spatial_fl_source;
	private AudioSource spatial_fr_source;
	private AudioSource spatial_br_source;
	private AudioSource spatial_bl_source;
	private GameObject spatial_audio_object;
	private string spatial_method = "blend";
	private string spatial_layout = "quad_cross";

	public override string get_class_name() {
		return "media";
	}

	/// <summary>
	/// The old quad flags are reset first, so the quad mix stays off unless init_spatial_audio_old
	/// turns it on again for this media. should_create is raised before markers are flagged, and
	/// the root rotation comes last.
	/// </summary>
	public void init(GameObject parent, bool finder_mode = false) {
		track_google_analytics();

		spatial_played_old = false;
		spatial_initialized_old = false;

		should_create = true;
		init_background(parent, finder_mode);
		init_markers(parent, finder_mode);
		init_root (parent);
	}

	/// <summary>
	/// Tears down what init and create_markers built: every marker tied to this media, the spatial
	/// audio, the audio object, the four quad sources, and the next link when enable_next is set.
	/// It then logs the end on the active cinema. The music object is not touched here.
	/// </summary>
	public void destroy() {
        should_create = false;

		EasyMovieTextureManager.get_instance().on_destroy();

		var hotspots = DataManager.get_instance().hotspots.Where(h => h.media == this);
        foreach (ElsatorHotspot hotspot in hotspots) {
            hotspot.destroy();
        }

        var links = DataManager.get_instance().links.Where(h => h.media == this);
        foreach (ElsatorLink link in links) {
            link.destroy();
        }

        var actions = DataManager.get_instance().actions.Where(h => h.media == this);
        foreach (ElsatorAction action in actions) {
            action.destroy();
        }

        var inputs = DataManager.get_instance().inputs.Where(h => h.media == this);
        foreach (ElsatorInput input in inputs) {
            input.destroy();
        }

        if (spatial_audio != null) {
            spatial_audio.destroy_spatial_audio();
        }
		if (audio_object != null) {
			GameObject.Destroy(audio_object);
		}
		foreach (AudioSource source in new AudioSource[] { spatial_fl_source, spatial_fr_source, spatial_br_source, spatial_bl_source }) {
			if (source != null) {
				GameObject.Destroy(source.gameObject);
			}
		}

		if (enable_next && next_link != null) {
			next_link.destroy();
		}

		if (elsator_cinema.active != null) {
			elsator_cinema.active.log_end();
		}
	}

	/// <summary>
	/// Markers tied to this media are updated with the cinema's current time only once marker
	/// creation has finished. The quad mix runs only after init_spatial_audio_old has succeeded.
	/// </summary>
	public void on_update(elsator_cinema cinema) {
		if (!should_create) {
            var hotspots = DataManager.get_instance().hotspots.Where(h => h.media == this);
            foreach (ElsatorHotspot hotspot in hotspots) {
				hotspot.update(cinema.get_current_time());
           }

            var links = DataManager.get_instance().links.Where(h => h.media == this);
            foreach (ElsatorLink link in links) {
				link.update(cinema.get_current_time());
			}

            var actions = DataManager.get_instance().actions.Where(h => h.media == this);
            foreach (ElsatorAction action in actions) {
				action.update(cinema.get_current_time());
			}

            var inputs = DataManager.get_instance().inputs.Where(h => h.media == this);
            foreach (ElsatorInput input in inputs) {
				input.update(cinema.get_current_time());
			}
		}

		if (spatial_initialized_old) {
			update_spatial_audio_old(cinema);
		}

        sync_spatial_audio();
	}

	public void init_markers (GameObject parent, bool finder_mode) {
        var hotspots = DataManager.get_instance().hotspots.Where(h => h.media == this);
        foreach (ElsatorHotspot hotspot in hotspots) {
			hotspot.set_should_create();
        }

        var links = DataManager.get_instance().links.Where(h => h.media == this);
        foreach (ElsatorLink link in links) {
			link.set_should_create();
        }

        var actions = DataManager.get_instance().actions.Where(h => h.media == this);
        foreach (ElsatorAction action in actions) {
			action.set_should_create();
        }

        var inputs = DataManager.get_instance().inputs.Where(h => h.media == this);
        foreach (ElsatorInput input in inputs) {
			input.set_should_create();
        }
	}

	/// <summary>
	/// Creates at most one marker per call, searching hotspots, then links, then actions, then
	/// inputs, and returns right after the first flagged one. should_create is cleared only on a
	/// call that finds no flagged marker of any kind.
	/// </summary>
	public void create_markers(GameObject parent) {
		if (!should_create) {
			return;
		}
		ElsatorHotspot hotspot = DataManager.get_instance().hotspots.FirstOrDefault(h => h.media == this && h.is_should_create());
        if (hotspot != null) {
			hotspot.create(parent);
            return;
        }

        ElsatorLink link = DataManager.get_instance().links.FirstOrDefault(h => h.media == this && h.is_should_create());
        if (link != null) {
			link.create(parent);
            return;
        }

        ElsatorAction action = DataManager.get_instance().actions.FirstOrDefault(h => h.media == this && h.is_should_create());
        if (action != null) {
			action.create(parent);
            return;
        }

        ElsatorInput input = DataManager.get_instance().inputs.FirstOrDefault(h => h.media == this && h.is_should_create());
        if (input != null) {
			input.create(parent);
            return;
        }

		should_create = false;
	}

	/// <summary>
	/// For any element other than "image", spatial audio is assigned with wait set, and
	/// assign_video starts it when the video's first frame is ready.
	/// </summary>
	public void init_background (GameObject parent, bool finder_mode) {

		init_audio (parent);
		init_music (parent);

		init_spatial_audio_old (parent);
		bool wait = false;
		if (element != "image") {
			wait = true;
		}
		init_spatial_audio (wait);
	}

	/// <summary>
	/// Loading is delegated to the file, which loops unless transition is "stop". Once the player
	/// object exists, its MediaPlayer is kept and a listener plays spatial audio on FirstFrameReady
	/// when required_spatial_audio_sync holds. After that the caller's callback receives the
	/// original target.
	/// </summary>
	public void assign_video(GameObject target, Action<GameObject> callback = null) {
        Debug.Log("file: " + this.file.hash);
        
        this.file.assign_video (target, new Action<GameObject> (delegate (GameObject go) {
            active_media_player = go.GetComponent<MediaPlayer>();
			active_media_player.Events.AddListener(delegate(MediaPlayer m, MediaPlayerEvent.EventType event_type, ErrorCode err) 
			{
				if (event_type == MediaPlayerEvent.EventType.FirstFrameReady)
				{
					Debug.Log (DateTimeExtension.debug_second_ms_string(System.DateTime.Now) + event_type.ToString());

					if (required_spatial_audio_sync()) {
						play_spatial_audio ();
					}

				}
			});  

			if (callback != null) {
				callback(target);
			}	
        }), this.is_loopable(), true, false);
    }

	public bool required_spatial_audio_sync() {
		if (element != "image" && spatial_audio != null) {
			return true;
		}
		return false;
	}
	private void play_spatial_audio() {
		if (spatial_audio != null) {
			spatial_audio.play_spatial_audio_ready ();
		}
	}
	private void sync_spatial_audio() {
	}
		
	/// <summary>
	/// Turns the root about Y by 90 minus offset_y: offset_y 30 gives 60 degrees, and the default 0
	/// gives 90.
	/// </summary>
	public void init_root(GameObject root_object) {
		root_object.transform.rotation = Quaternion.Euler(0, 90 - offset_y, 0);
	}


	public void init_audio(GameObject parent) {
		if (audio == null) {
			return;
		}
        audio_object = new GameObject("audio");
		AudioSource source = audio_object.AddComponent<AudioSource>();
		audio.assign_audio(source);
	}

	public void init_music (GameObject parent) {
		if (music == null) {
			return;
		}

		if (music_spatial) {
			init_music_3d (parent);
       }
       else {
			init_music_2d ();
       }
    }

	/// <summary>
	/// Replaces any object named "music" with a fresh, fully spatial source parented to parent,
	/// then sets its world position to (-1, 0, 0).
	/// </summary>
	private void init_music_3d (GameObject parent) {
		GameObject _music_object = GameObject.Find ("music");
		if (_music_object != null) {
			GameObject.Destroy (_music_object);
		}

		_music_object = new GameObject("music");

		AudioSource source = _music_object.AddComponent<AudioSource>();
		source.spatialize = true;
		source.spatialBlend = 1;  
		source.loop = music_loop;
		source.volume = music_volume;
		music.assign_audio(source);

		_music_object.transform.SetParent(parent.transform);
		_music_object.transform.position = new Vector3(-1, 0,0);
	}

	/// <summary>
	/// Reuses an existing "music" object, or else creates one that survives scene loads. It then
	/// applies loop, volume and the new clip to that object's AudioSource.
	/// </summary>
	private void init_music_2d () {
		GameObject _music_object = GameObject.Find ("music");
		if (_music_object == null) {
			_music_object = new GameObject("music");
			_music_object.AddComponent<AudioSource>();
			GameObject.DontDestroyOnLoad(_music_object);
		}
		AudioSource source = _music_object.GetComponent<AudioSource>();
		source.loop = music_loop;
		source.volume = music_volume;
		music.assign_audio(source);
	}

    public void init_spatial_audio(bool wait = false) {
        if (spatial_audio != null) {
			spatial_audio_object = spatial_audio.assign_spatial_audio(wait);
		}
	}

	private bool spatial_initialized_old = false;
	/// <summary>
	/// Sources are built only when all four quad files are present. playOnAwake is off so
	/// update_spatial_audio_old can start all four together.
	/// </summary>
	private void init_spatial_audio_old(GameObject parent) {
        if (spatial_method == "blend") {

			if (!(spatial_fl != null && spatial_fr != null && spatial_br != null && spatial_bl != null)) {
				return;
			}

			GameObject spatial_fl_object = new GameObject("spatial_fl_object");
			spatial_fl_source = spatial_fl_object.AddComponent<AudioSource>();
			spatial_fl_source.loop = this.is_loopable();
			spatial_fl_source.playOnAwake = false;
			spatial_fl.assign_audio (spatial_fl_source); 


			GameObject spatial_fr_object = new GameObject("spatial_fr_object");
			spatial_fr_source = spatial_fr_object.AddComponent<AudioSource>();
			spatial_fr_source.loop = this.is_loopable();
			spatial_fr_source.playOnAwake = false;
			spatial_fr.assign_audio (spatial_fr_source); 


			GameObject spatial_br_object = new GameObject("spatial_br_object");
			spatial_br_source = spatial_br_object.AddComponent<AudioSource>();
			spatial_br_source.loop = this.is_loopable();
			spatial_br_source.playOnAwake = false;
			spatial_br.assign_audio (spatial_br_source); 

			GameObject spatial_bl_object = new GameObject("spatial_bl_object");
			spatial_bl_source = spatial_bl_object.AddComponent<AudioSource>();
			spatial_bl_source.loop = this.is_loopable();
			spatial_bl_source.playOnAwake = false;
			spatial_bl.assign_audio (spatial_bl_source); 

			spatial_initialized_old = true;
		}
	}

	private bool spatial_played_old = false;
	private void update_spatial_audio_old(elsator_cinema cinema) {
		if (!spatial_initialized_old) {
			return;
		}

		// Plays all four sources in the same frame once every clip reports Loaded.
		// spatial_played_old keeps this from repeating.
		if (!spatial_played_old && spatial_fl_source.clip.loadState == AudioDataLoadState.Loaded
			&& spatial_fr_source.clip.loadState == AudioDataLoadState.Loaded
			&& spatial_bl_source.clip.loadState == AudioDataLoadState.Loaded
			&& spatial_br_source.clip.loadState == AudioDataLoadState.Loaded
		) {
			spatial_played_old = true;

			spatial_fl_source.Play();
			spatial_fr_source.Play();
			spatial_bl_source.Play();
			spatial_br_source.Play();
		}

		// Each quad gain follows the angle between root and head. With quad_cross, root y 90 and
		// head y 0 give 0 radians: fl 1, fr 0, br -1, bl 0. Root y 90 and head y 90 give -90
		// degrees: fl 0, fr 1, br 0, bl -1.
		float add = -45;
		if (spatial_layout == "quad_cross") {
			add = 0;
		}
		float root_rotation = cinema.root_object.transform.rotation.eulerAngles.y - 90 + add;
		float head_rotation = cinema.cardboard_head.transform.rotation.eulerAngles.y;
		float target_rotation = Mathf.Deg2Rad * (root_rotation - head_rotation);

		if (spatial_method == "blend") {
			spatial_fl_source.volume = Mathf.Cos (target_rotation);
			spatial_fr_source.volume = -Mathf.Sin (target_rotation);
			spatial_br_source.volume = -Mathf.Cos (target_rotation);
			spatial_bl_source.volume = Mathf.Sin (target_rotation);
		}
	}

	/// <summary>
	/// Returns the lowest order among medias(), or null when that list is empty.
	/// </summary>
	public static ElsatorMedia get_first() {
		return medias().OrderBy(m => m.order).FirstOrDefault();
	}

	/// <summary>
	/// Picks the lowest order strictly above this one, and otherwise wraps to the first. With
	/// orders 1, 3 and 5, media 3 gives 5 and media 5 gives 1. A media with the same order as this
	/// one is never picked.
	/// </summary>
	public ElsatorMedia get_next() {
        Debug.Log ("get_next()");
        ElsatorMedia next_media = medias().OrderBy(m => m.order).Where((mm) => mm.order > order).FirstOrDefault();
        if (next_media == null) {
            next_media = get_first();
        }
        return next_media;
	}

	/// <summary>
	/// Without an active folder this returns DataManager's own list, not a copy. With an active
	/// folder it collects the media whose folder matches that folder's _id.
	/// </summary>
	public static List<ElsatorMedia> medias () {
		if (ElsatorFolder.active_folder == null) {
			return DataManager.get_instance ().medias;
		}

		List<ElsatorMedia> collected_media = new List<ElsatorMedia>();

		foreach (ElsatorMedia media in DataManager.get_instance().medias.Where((mm) => mm.folder == ElsatorFolder.active_folder._id)) {
			collected_media.Add (media);
		}

		// Only the first folder in DataManager's list also gets the media whose folder is empty,
		// appended after its own.
		if (DataManager.get_instance ().folders.IndexOf (ElsatorFolder.active_folder) == 0) {
			foreach (ElsatorMedia media in DataManager.get_instance().medias.Where((mm) => mm.folder == string.Empty)) {
				collected_media.Add (media);
			}			
		}
		return collected_media;
	}

	public static void clear() {
		// The session is logged as ended and the cinema cleared before the active media is
		// destroyed; this runs only when there is an active media.
		if (active_media != null) {
			if (elsator_cinema.active != null) {
				elsator_cinema.active.log_end();
				elsator_cinema.active.clear();
				elsator_cinema.active = null;
			}
			active_media.destroy();
		}
	}

	/// <summary>
	/// start is also the download request's next_callback, so finishing a download restarts from
	/// the first media.
	/// </summary>
	public static void start() {
		clear();

		active_media = get_first();
		active_media.start_process();
	}

	/// <summary>
	/// The checks stop at the first match: a dialog, then a pending download, then the first
	/// before-branding, and only then navigate. The first two store a download request in
	/// CacheFileRequest.active_request before routing.
	/// </summary>
	private void start_process() {
        if (dialog_required()) {
            Debug.Log("ElsaTorMedia: dialog_required");
            CacheFileRequest.active_request = download_required();
            Router.get_instance().nagivate("elsator_next_dialog");
        }
        else if (download_required().required) {
            Debug.Log("ElsaTorMedia: download_required");
            CacheFileRequest.active_request = download_required();
            Router.get_instance().nagivate("elsator_next_download");
        }
        else if (DataManager.get_instance().before_brandings.Count > 0) {
            ElsatorBranding.active_branding = DataManager.get_instance().before_brandings.First();
            ElsatorBranding.active_branding.navigate();
        }
        else {
            navigate();
        }
	}

	public bool is_loopable() {
		return transition != "stop" ? true : false;
	}

	public void navigate() {
        Debug.Log("navigate");
		bool scene_change_requried = false;
		// A scene load is needed unless cinema_1 is loaded, a cinema is active and get_bool(101,
		// true) returns false.
		if (Application.loadedLevelName != "cinema_1" || elsator_cinema.active == null || ElsatorBranding.get_bool(101, true)) {
			scene_change_requried = true;
			Debug.Log ("scene_change_requried");
		}

		previous_active_media = ElsatorMedia.active_media;
		ElsatorMedia.active_media = this;

		Core.get_instance ().active_movie_path = get_contents_path ();

		Core.get_instance ().active_player_mode = get_vr_type ();
		Core.get_instance ().active_shared_movie = true;
        Core.get_instance().active_elsator_scene_level_id = 2;

		// Only the in-place path destroys the previous media here. This happens after the black
		// screens are applied and before the cinema applies the new media.
		if (scene_change_requried) {
			Router.get_instance ().nagivate ("cinema_1");
		}
		else {
			if (elsator_cinema.active != null) {
				elsator_cinema.active.apply_black_screens();
			}

			if (previous_active_media != null) {
				previous_active_media.destroy();
			}

            elsator_cinema.active.apply ();
		}

	}

	public ElsatorMedia () {

	}

	/// <summary>
	/// Streaming media return contents_path unchanged, local images get a resource path without the
	/// extension, and every other element uses the file's safe name.
	/// </summary>
	public string get_contents_path () {

		if (streaming) {
			return contents_path;
		}
		else {
			if (element == "image") {
				// Replace removes every occurrence of the extension, not only the ending:
				// safe_name "pano.jpg" with extension ".jpg" gives "files/nofilter/pano".
				string extensionless_file_name = @file.safe_name.Replace(@file.extension, string.Empty);
				return System.IO.Path.Combine(resource_path , extensionless_file_name);
			}
			else if (element == "video") {
				return @file.get_safe_name();
			}
			else {
				return @file.get_safe_name();
			}
		}
	}

	/// <summary>
	/// A null or empty panoramic is written back as "360". Geometry matters only for "360", and
	/// unknown geometry or panoramic values fall back to Spherical.
	/// </summary>
	public VRUtils.VRType get_vr_type () {

		if (panoramic == null || panoramic == string.Empty) {
			panoramic = "360";
		}

		if (panoramic == "360") {
			if (geometry == "default") {
				return VRUtils.VRType.Spherical;
			} else if (geometry == "cube") {
				return VRUtils.VRType.SphericalCube;
			} else if (geometry == "pyramid") {
				return VRUtils.VRType.SphericalPyramid;
			}
			else {
				return VRUtils.VRType.Spherical;
			}
		} else if (panoramic == "360_3d") {
			return VRUtils.VRType.TopBottomSpherial;
		} else if (panoramic == "180") {
			return VRUtils.VRType.Single180;
		} else if (panoramic == "cubic_3d_sbs") {
			return VRUtils.VRType.cubic_3d_sbs;
		} else if (panoramic == "cubic_3d_stack") {
			return VRUtils.VRType.cubic_3d_stack;
		} else if (panoramic == "180_sbs") {
			return VRUtils.VRType.LeftRight180;
		}else if (panoramic == "180_stack") {
			return VRUtils.VRType.TopBottom180;
		}
		return VRUtils.VRType.Spherical;
	}

	/// <summary>
	/// Builds a new request on each call from the main file, the audio and the music. The main file
	/// is merged with false only when its element is "image". Cancelling fires the "on_home" event.
	/// </summary>
	public override CacheFileRequest download_required () {
		CacheFileRequest download_request = new CacheFileRequest();
		if (file != null) {
			if (file.element == "image") {
				download_request.merge(file, false);
			}
			else {
				download_request.merge(file, true);
			}
		}

		if (audio != null) {
			download_request.merge(audio, true);
		}

		if (music != null) {
			download_request.merge(music, true);
		}

		download_request.next_callback = delegate() {
			start();
		};

		download_request.cancel_callback = delegate () {
			EventManager.get_instance ().execute ("on_home", null);
		};
		
		return download_request;
	}

	/// <summary>
	/// Checks the static active_media rather than this instance, and is true only for the four
	/// listed types.
	/// </summary>
	public bool is_stereoscopic() {
		return ElsatorMedia.active_media.get_vr_type () == VRUtils.VRType.TopBottomSpherial
			|| ElsatorMedia.active_media.get_vr_type () == VRUtils.VRType.cubic_3d_sbs
			|| ElsatorMedia.active_media.get_vr_type () == VRUtils.VRType.LeftRight180
			|| ElsatorMedia.active_media.get_vr_type () == VRUtils.VRType.TopBottom180;
	}

	/// <summary>
	/// Stops and then plays the spatial decoder, so the spatial track starts over on each loop.
	/// </summary>
	public void on_loop () {
		if (spatial_audio_object != null) {
			TBE.TBSpatDecoder spatDec = spatial_audio_object.GetComponent<TBE.TBSpatDecoder>();
			if(spatDec)
			{		
				spatDec.stop();
				spatDec.play();
			}
		}
	}
}
