/*
 * Options screen that links buttons and toggles to settings in Core. Callbacks are registered in
 * on_awake; the field-of-view label is found and filled in on_start. Each "_start" event pushes
 * the stored Core value into the control that sent it, while the matching plain event writes the
 * control's state back to Core. "on_play" persists settings and moves to the advertisement screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class elsator_options : elsator_base
{
	VideoThumbnailRawImage video_thumbnail_manager;
	Text fov_text;

	public elsator_options ()
	{
	}

	public override void on_awake ()
	{
		base.on_awake ();
		// Registering here, before on_start assigns fov_text, is why update_fov_text checks for
		// null.
		init_events ();
	}

	public override void on_start ()
	{
		base.on_start ();
		init ();
	}

	private void init ()
	{
		init_text ();
	}

	private void init_events ()
	{
		// Settings are saved before navigation so the next screen reads the stored values.
		EventManager.get_instance ().add_callback ("on_play", ((object data) => {
			Core.get_instance ().save_storable ();
			Router.get_instance ().nagivate ("elsator_advertisement");
		}));
		// Each of the four FOV buttons passes a signed step to Core, then refreshes the label.
		EventManager.get_instance ().add_callback ("on_fov_minus_10", ((object data) => {
			Core.get_instance ().update_fov (-10f);
			update_fov_text ();
		}));
		EventManager.get_instance ().add_callback ("on_fov_minus_1", ((object data) => {
			Core.get_instance ().update_fov (-1f);
			update_fov_text ();
		}));
		EventManager.get_instance ().add_callback ("on_fov_plus_1", ((object data) => {
			Core.get_instance ().update_fov (1f);
			update_fov_text ();
		}));
		EventManager.get_instance ().add_callback ("on_fov_plus_10", ((object data) => {
			Core.get_instance ().update_fov (10f);
			update_fov_text ();
		}));
		// data must be a GameObject: a null or non-GameObject sender throws on GetComponent. A
		// sender without a Toggle leaves the setting unchanged but still logs it.
		EventManager.get_instance ().add_callback ("on_distotion_correction", ((object data) => {
			GameObject obj = data as GameObject;
			Toggle toggle = obj.GetComponent<Toggle> ();
			if (toggle != null) {
				Core.get_instance ().use_distortion_correction = toggle.isOn;
			}
			Debug.Log ("use_distortion_correction:" + Core.get_instance ().use_distortion_correction);
		}));
		// Sets the toggle from Core when the control starts, so it shows the stored value.
		EventManager.get_instance ().add_callback ("on_distotion_correction_start", ((object data) => {
			GameObject obj = data as GameObject;
			Toggle toggle = obj.GetComponent<Toggle> ();
			if (toggle != null) {
				toggle.isOn = Core.get_instance ().use_distortion_correction;
			}
		}));
		EventManager.get_instance ().add_callback ("on_sticky_screen", ((object data) => {
			GameObject obj = data as GameObject;
			Toggle toggle = obj.GetComponent<Toggle> ();
			if (toggle != null) {
				Core.get_instance ().use_sticky_screen = toggle.isOn;
			}
			Debug.Log ("use_sticky_screen:" + Core.get_instance ().use_sticky_screen);
		}));
		EventManager.get_instance ().add_callback ("on_sticky_screen_start", ((object data) => {
			GameObject obj = data as GameObject;
			Toggle toggle = obj.GetComponent<Toggle> ();
			if (toggle != null) {
				toggle.isOn = Core.get_instance ().use_sticky_screen;
			}
		}));
		// Each head-tracking button stores its mode, then resyncs all four buttons so that only
		// the selected one shows its image.
		EventManager.get_instance ().add_callback ("on_head_track_rich", ((object data) => {
			Core.get_instance ().headtracking_mode = VRUtils.VRHeadTrakingMode.Rich;
			sync_headtracking_mode();
		}));
		EventManager.get_instance ().add_callback ("on_head_track_rich_start", on_head_track_rich_start); 
		EventManager.get_instance ().add_callback ("on_head_track_rich_rollkiller", ((object data) => {
			Core.get_instance ().headtracking_mode = VRUtils.VRHeadTrakingMode.RichRollKiller;
			sync_headtracking_mode();
		}));
		EventManager.get_instance ().add_callback ("on_head_track_rich_rollkiller_start", on_head_track_rich_rollkiller_start);
		EventManager.get_instance ().add_callback ("on_head_track_simple", ((object data) => {
			Core.get_instance ().headtracking_mode = VRUtils.VRHeadTrakingMode.Simple;
			sync_headtracking_mode();
		}));
		EventManager.get_instance ().add_callback ("on_head_track_simple_start", on_head_track_simple_start);
		EventManager.get_instance ().add_callback ("on_head_track_nothing", ((object data) => {
			Core.get_instance ().headtracking_mode = VRUtils.VRHeadTrakingMode.Nothing;
			sync_headtracking_mode();
		}));
		EventManager.get_instance ().add_callback ("on_head_track_nothing_start", on_head_track_nothing_start);

	}

	private void init_text ()
	{
		fov_text = GameObject.Find ("fov_text").GetComponent<Text> ();
		update_fov_text ();
	}

	private void update_fov_text ()
	{
		if (fov_text != null) {
			// The label shows 180 minus the stored fov; for example, a fov of 100 displays as 80.
			fov_text.text = (180f - Core.get_instance().fov).ToString();
		}
	}

	/// <summary>
	/// The button's image is enabled only while Rich is the active mode; the three handlers below
	/// follow the same rule for their own modes.
	/// </summary>
	private void on_head_track_rich_start(object data){
		GameObject go = data as GameObject;
		Button button = go.GetComponent<Button> ();
		if (button != null) {
			button.image.enabled =  Core.get_instance().headtracking_mode  == VRUtils.VRHeadTrakingMode.Rich;
		}
	}
	private void on_head_track_rich_rollkiller_start(object data){
		GameObject go = data as GameObject;
		Button button = go.GetComponent<Button> ();
		if (button != null) {
			button.image.enabled = Core.get_instance().headtracking_mode == VRUtils.VRHeadTrakingMode.RichRollKiller;
		}
	}
	private void on_head_track_simple_start(object data){
		GameObject go = data as GameObject;
		Button button = go.GetComponent<Button> ();
		if (button != null) {
			button.image.enabled = Core.get_instance().headtracking_mode == VRUtils.VRHeadTrakingMode.Simple;
		}
	}
	private void on_head_track_nothing_start(object data){
		GameObject go = data as GameObject;
		Button button = go.GetComponent<Button> ();
		if (button != null) {
			button.image.enabled = Core.get_instance().headtracking_mode == VRUtils.VRHeadTrakingMode.Nothing;
		}
	}
	/// <summary>
	/// The four buttons must exist and be active under these names, because GameObject.Find returns
	/// null otherwise and each handler calls GetComponent on the result.
	/// </summary>
	public void sync_headtracking_mode(){
		on_head_track_rich_start (GameObject.Find ("on_head_track_rich"));
		on_head_track_rich_rollkiller_start (GameObject.Find ("on_head_track_rich_rollkiller"));
		on_head_track_simple_start (GameObject.Find ("on_head_track_simple"));
		on_head_track_nothing_start (GameObject.Find ("on_head_track_nothing"));
	}
	public override void on_gui ()
	{
		base.on_gui ();
	}
}
