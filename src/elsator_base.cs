using UnityEngine;

/// <summary>
/// Base of every scene controller: passes Unity's messages on to the on_* hooks, registers the
/// app-wide events, holds the media clock and the head, and hands a fetched bundle on to
/// ElsatorBundle once it is ready.
/// </summary>
public class elsator_base : MonoBehaviour
{
	public OVRManager ovr_manager;
	// The head: the scene's Main Camera unless set in the inspector.
	public GameObject cardboard_head;

	private bool current_time_started = false;
	private int current_time_origin;

	void Awake ()
	{
		// The app starts on first use: any scene may be the first one loaded.
		Core.get_instance ();
		on_awake ();
	}

	/// <summary>
	/// The events are registered here rather than in on_start because elsator_finder's on_start
	/// does not call the base.
	/// </summary>
	void Start ()
	{
		init_events ();
		on_start ();
		on_target_frame_rate ();
	}

	void Update ()
	{
		on_update ();
	}

	void OnGUI ()
	{
		on_gui ();
	}

	void OnDestroy ()
	{
		on_destroy ();
	}

	void OnApplicationQuit ()
	{
		on_finish ();
	}

	public virtual void on_awake ()
	{
		if (cardboard_head == null && Camera.main != null) {
			cardboard_head = Camera.main.gameObject;
		}
	}

	public virtual void on_start ()
	{
	}

	public virtual void on_target_frame_rate ()
	{
	}

	/// <summary>
	/// A bundle fetched in the background (DataManager.ready_to_initialize) builds the tour once.
	/// </summary>
	public virtual void on_update ()
	{
		DataManager data = DataManager.get_instance ();
		if (data.ready_to_initialize && !data.initialize_started) {
			data.initialize_started = true;
			ElsatorBundle.init_customizes ();
		}
	}

	public virtual void on_gui ()
	{
	}

	public virtual void on_destroy ()
	{
	}

	public virtual void on_finish ()
	{
	}

	private void init_events ()
	{
		EventManager.get_instance ().add_callback ("on_home", (data) => {
			Core.get_instance ().to_home (false);
		});
		EventManager.get_instance ().add_callback ("on_cinema", (data) => {
			Router.get_instance ().nagivate ("cinema");
		});
		EventManager.get_instance ().add_callback ("on_path_changed", (data) => {
			Core.get_instance ().active_movie_path = data as string;
			Router.get_instance ().nagivate ("elsator_prepare");
		});
	}

	//--------------------------------------------------------------------------------
	// media clock: whole seconds since start_current_time, 0 until then
	//--------------------------------------------------------------------------------
	public void start_current_time ()
	{
		current_time_started = true;
		current_time_origin = TimeUtils.now_in_milliseconds ();
	}

	/// <summary>
	/// Back to 0; a started clock keeps running from now (a video's loop restarts it this way).
	/// </summary>
	public void reset_current_time ()
	{
		current_time_origin = TimeUtils.now_in_milliseconds ();
	}

	public int get_current_time ()
	{
		if (!current_time_started) {
			return 0;
		}
		return TimeUtils.elapsed_in_milliseconds (current_time_origin) / 1000;
	}

	/// <summary>
	/// Stops the kept 2D "music" object (ElsatorMedia.init_music_2d) and lets go of its clip, so the
	/// next start assigns and plays it again.
	/// </summary>
	public void stop_music ()
	{
		GameObject music = GameObject.Find ("music");
		if (music != null) {
			foreach (AudioSource source in music.GetComponents<AudioSource> ()) {
				source.Stop ();
				source.clip = null;
			}
		}
	}

	/// <summary>
	/// Turns the head back to straight ahead.
	/// </summary>
	public void cardboard_reset ()
	{
		if (cardboard_head != null) {
			cardboard_head.transform.localRotation = Quaternion.identity;
		}
	}
}
