/*
 * Shows the active ElsatorMedia on a pair of per-eye screens hung under a yaw, pitch and roll
 * object chain. on_start reads a branding flag, publishes the instance through the static active
 * field and calls apply. apply runs clear, which resets the timer, scene level, hotspots, screens
 * and root rotation and may recenter the headset, then play, which rebuilds and orients the
 * screens and assigns image or video, then starts logging. Each frame, on_update forwards to the
 * active media and, in editor mode, to the bundle and editor link. Loop callbacks from two video
 * players use the media's transition to navigate, stop or restart logging.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using System.Linq;
using RenderHeads.Media.AVProVideo;

public class elsator_cinema : elsator_base {
	[SerializeField]
	private bool is_editor_mode;
	[SerializeField]
	public GameObject root_object;
	[SerializeField]
	public GameObject roll_object;
	[SerializeField]
	public GameObject pitch_object;
	[SerializeField]
	public GameObject yaw_object;
	[SerializeField]
	public CardboardHead head_component;
	private MediaPlayerCtrl control;
	private ElsatorMedia media;
	/// <summary>
	/// Set by prepare_screens and parented to roll_object; destroy_screens destroys them and sets
	/// them to null, and a null screen makes prepare_screens build both again.
	/// </summary>
	private GameObject screen_left;
	private GameObject screen_right;
	[SerializeField]
	public GameObject qrcode_object;
	/// <summary>
	/// The VR type the current screens were built for; prepare_screens rebuilds them when the media
	/// reports a different type.
	/// </summary>
	VRUtils.VRType vr_type = VRUtils.VRType.Spherical;
	/// <summary>
	/// Set by add_link_to_first_media; on_update passes it the current time each frame, but only in
	/// editor mode.
	/// </summary>
	ElsatorLink editor_link = null;
	/// <summary>
	/// Points at the last instance whose on_start ran.
	/// </summary>
	public static elsator_cinema active = null;
	bool require_reset = true;

	public override void on_awake()
	{
		base.on_awake ();
	}

	public override void on_start()
	{
		// Branding key 101, defaulting to true, decides whether clear recenters the view; it is
		// read before apply, so the first clear already uses it.
		require_reset = ElsatorBranding.get_bool (101, true);

		active = this;

		base.on_start ();

		apply ();
	}

	public override void on_target_frame_rate()
	{
		Application.targetFrameRate = 60;
	}

	public override void on_update()
	{
		if (ElsatorMedia.active_media != null) {
			ElsatorMedia.active_media.create_markers (root_object);
			ElsatorMedia.active_media.on_update (this);
		}

		if (Core.get_instance ().is_editor_mode()) {
			ElsatorBundle.on_update();

			if(editor_link != null)
			{
				editor_link.update(get_current_time());
			}
		}

		base.on_update ();
	}

	public override void on_destroy()
	{
		base.on_destroy ();
	}

	public void apply()
	{
		// clear destroys both screens, so the play that follows always makes new ones, even when
		// the VR type has not changed.
		clear ();
		play ();

		log_start ();

		if (ElsatorMedia.active_media == null) {
			Debug.Log ("qrcode_object.SetActive ");
		}
	}

	public void clear()
	{
		reset_current_time ();

		ElsatorSceneLevel.get_active ().destroy ();

		Core.get_instance ().reset_link_and_hotspot ();
		Core.get_instance ().init_hotspot ();

		destroy_screens ();

		root_object.transform.rotation = Quaternion.identity;

		// When the flag is off, the head keeps its pose across media changes. On Vive, only
		// cardboard_reset runs; on GearVR, the OVR pose is also recentered.
		if (require_reset) {
			cardboard_reset ();

			if (Core.get_instance().is_vive()) {
			}
			else if(Core.get_instance().is_gearvr())
			{
				OVRManager.display.RecenterPose();
			}
		}
	}

	private void play()
	{
		prepare_screens ();

		if (ElsatorMedia.active_media != null) {
			assign ();

			ElsatorSceneLevel.get_active ().apply (root_object, false);

			ElsatorMedia.active_media.init (root_object, false);
		}
	}

	/// <summary>
	/// Visits depth first, calling the action on a parent before its children, so it reaches the
	/// root and every descendant.
	/// </summary>
	private void apply_recursively(GameObject this_object, Action<GameObject> applyer)
	{
		applyer.Invoke (this_object);

		foreach (Transform child in this_object.transform) {
			apply_recursively (child.gameObject, applyer);
		}
	}

	public void apply_black_screens()
	{
		// Runs only when both screens exist. Each node of both screens gets its eye's layer id;
		// any node with a Renderer gets the unlit material and a black texture until media is
		// assigned.
		if (screen_left != null && screen_right != null) {
			// replace left and right eye's sphere to black material
			apply_recursively (screen_left, (GameObject go) => {
				go.layer = VRUtils.left_eye_layer_id;

				Renderer renderer = go.GetComponent<Renderer> ();

				if (renderer != null) {
					renderer.material = Resources.Load ("Materials/unlit") as Material;
					renderer.material.mainTexture = Resources.Load ("Textures/black") as Texture2D;
				}
			});

			apply_recursively (screen_right, (GameObject go) => {
				go.layer = VRUtils.right_eye_layer_id;

				Renderer renderer = go.GetComponent<Renderer> ();

				if (renderer != null) {
					renderer.material = Resources.Load ("Materials/unlit") as Material;
					renderer.material.mainTexture = Resources.Load ("Textures/black") as Texture2D;
				}
			});
		}
	}

	private void prepare_screens()
	{
		// Rebuilds when either screen is missing or the media's VR type differs from the type the
		// screens were built for.
		if (screen_left == null || screen_right == null || vr_type != ElsatorMedia.active_media.get_vr_type()) {
			destroy_screens ();

			Debug.Log (ElsatorMedia.active_media);

			if (ElsatorMedia.active_media != null) {
				vr_type = ElsatorMedia.active_media.get_vr_type ();
			} else {
				vr_type = VRUtils.VRType.Spherical;
			}

			GameObject left_screen_origin = VRUtils.load_screen_object (vr_type, VRUtils.VREye.Left);
			GameObject right_screen_origin = VRUtils.load_screen_object (vr_type, VRUtils.VREye.Right);

			screen_left = GameObject.Instantiate (left_screen_origin);
			screen_left.transform.parent = roll_object.transform;

			screen_right = GameObject.Instantiate (right_screen_origin);
			screen_right.transform.parent = roll_object.transform;

			apply_black_screens ();

			// The scale follows Core's active_player_mode, not vr_type: 60 for the cube and
			// pyramid modes, 6000 for all others.
			if (Core.get_instance().active_player_mode == VRUtils.VRType.SphericalCube || Core.get_instance().active_player_mode == VRUtils.VRType.SphericalPyramid) {
				screen_left.transform.localScale = new Vector3 (60f, 60f, 60f);
				screen_right.transform.localScale = new Vector3 (60f, 60f, 60f);
			} else {
				screen_left.transform.localScale = new Vector3 (6000f, 6000f, 6000f);
				screen_right.transform.localScale = new Vector3 (6000f, 6000f, 6000f);
			}

			screen_left.transform.rotation = Quaternion.identity;
			screen_left.transform.position = Vector3.zero;

			screen_right.transform.rotation = Quaternion.identity;
			screen_right.transform.position = Vector3.zero;
		}

		if (ElsatorMedia.active_media != null) {
			// Yaw turns about Y and pitch about Z, both negated; roll turns about X and is not
			// negated. For example, yaw 90 gives -90 degrees about Y on yaw_object.
			yaw_object.transform.localRotation = Quaternion.Euler (0f, -ElsatorMedia.active_media.yaw, 0f);
			pitch_object.transform.localRotation = Quaternion.Euler (0f, 0f, -ElsatorMedia.active_media.pitch);
			roll_object.transform.localRotation = Quaternion.Euler (ElsatorMedia.active_media.roll, 0f, 0f);
		}
	}

	private void assign()
	{
		// An image starts the timer at once. A video starts it only inside the callback that
		// assign_video invokes with the player object.
		if (ElsatorMedia.active_media.element == "image")
		{
			start_current_time ();

			// With no renditions, the single file goes to the left screen and the right screen
			// shares its material. Otherwise, each node whose name equals a rendition_id gets that
			// rendition, and nodes with no match are left as they are.
			if (ElsatorMedia.active_media.renditions.Count == 0) {
				ElsatorMedia.active_media.file.assign_image (screen_left, false, null);

				screen_right.GetComponent<Renderer> ().material = screen_left.GetComponent<Renderer> ().material;
			} else {
				apply_recursively(screen_left, (GameObject go) => {
					ElsatorFile found = ElsatorMedia.active_media.renditions.FirstOrDefault (r => r.rendition_id == go.name);

					if(found != null)
					{
						found.assign_image(go, false, null);
					}
				});

				apply_recursively(screen_right, (GameObject go) => {
					ElsatorFile found = ElsatorMedia.active_media.renditions.FirstOrDefault (r => r.rendition_id == go.name);

					if(found != null)
					{
						found.assign_image(go, false, null);
					}
				});
			}
		}
		else if (ElsatorMedia.active_media.element == "video")
		{
			ElsatorMedia.active_media.assign_video(screen_left, (GameObject go) => {
				MediaPlayerCtrl media_player_ctrl = go.GetComponent<MediaPlayerCtrl>();
				if(media_player_ctrl != null)
				{
					media_player_ctrl.on_loop = this.on_loop;
				}

				MediaPlayer media_player = go.GetComponent<MediaPlayer>();
				// Unlike MediaPlayerCtrl, the MediaPlayer component is not checked for null here.
				media_player.on_loop = this.on_loop_avpro;

				// The right screen shares the left player's material, so both eyes show the same
				// frame.
				screen_right.GetComponent<Renderer> ().material = go.GetComponent<Renderer> ().material;

				start_current_time();
			});
		}
	}

	private void destroy_screens()
	{
		if (screen_left != null) {
			UnityEngine.GameObject.Destroy (screen_left);
			screen_left = null;
		}

		if (screen_right != null) {
			UnityEngine.GameObject.Destroy (screen_right);
			screen_right = null;
		}
	}

	/// <summary>
	/// "videoend" stops playback and navigates to the destination if one is set. "stop" stops
	/// playback and detaches this handler. Any other transition restarts logging and the timer and
	/// lets the media handle the loop.
	/// </summary>
	void on_loop(MediaPlayerCtrl control)
	{
		if (ElsatorMedia.active_media.transition == "videoend")
		{
			control.Stop ();

			if (ElsatorMedia.active_media.destination != null) {
				ElsatorMedia.active_media.destination.navigate ();
			}
		}
		else if(ElsatorMedia.active_media.transition == "stop")
		{
			control.Stop ();

			control.on_loop = null;

		} else {
			log_start ();

			reset_current_time ();

			ElsatorMedia.active_media.on_loop ();
		}
	}

	/// <summary>
	/// Does the same as on_loop for the AVPro player, except that it detaches the handler on
	/// "videoend" rather than "stop", and for other transitions it rewinds and plays again before
	/// restarting logging.
	/// </summary>
	void on_loop_avpro(MediaPlayer media_player)
	{
		if (ElsatorMedia.active_media.transition == "videoend")
		{
			media_player.Stop ();
			media_player.on_loop = null;

			if (ElsatorMedia.active_media.destination != null) {
				ElsatorMedia.active_media.destination.navigate ();
			}
		}
		else if(ElsatorMedia.active_media.transition == "stop")
		{
			media_player.Stop ();

		} else {
			media_player.Rewind (false);
			media_player.Play (); // move old position, therefore, must rewind

			log_start ();

			reset_current_time ();

			ElsatorMedia.active_media.on_loop ();
		}
	}

	public void log_start()
	{
		if (ElsatorMedia.active_media == null) {
			return;
		}

		// Vive does no logging. GearVR logs only while the OVR manager's object is active, passing
		// that object and a null head component. Every other device logs with the cardboard head.
		if (Core.get_instance ().is_vive()) {
			
		} else if(Core.get_instance().is_gearvr()) {
			if (ovr_manager != null 
				&& ovr_manager.gameObject != null 
				&& ovr_manager.gameObject.activeSelf) {
				Log.logging_start (roll_object, ovr_manager.gameObject, null, ElsatorMedia.active_media);
			}
		} else {
			Log.logging_start (roll_object, cardboard_head, head_component, ElsatorMedia.active_media);
		}
	}

	public void log_end()
	{
		if (ElsatorMedia.active_media == null) {
			return;
		}

		// Like log_start, does nothing when there is no active media.
		Log.logging_complete ();
	}

	public void on_qrcode_changed(string qrcode)
	{
		UnityEngine.Debug.Log ("on_qrcode_changed");

		// The code must have exactly three colon-separated parts: two credential values, then the
		// value passed to ElsatorBundle.update_with_latest. Any other count is ignored and leaves
		// the code object visible.
		if (qrcode != null && qrcode.Contains (":")) {
			List<string> splitted = qrcode.Split (':').ToList ();

			if (splitted.Count == 3) {
				if (qrcode_object != null) {
					qrcode_object.SetActive (false);
				}

				ApiManager.get_instance ().set_credential (splitted [0], splitted [1]);
				ElsatorBundle.update_with_latest (splitted [2]);
			}
		}
	}

	public void add_link_to_first_media()
	{
		ElsatorLink edit_link = new ElsatorLink ();

		edit_link.offset_x_ratio = 75.0f;
		edit_link.offset_y_ratio = 50.0f;
		// The editor link sits at ratios 75 and 50 and leads to the first media; it is created
		// under root_object, and the stored reference replaces any earlier one.
		edit_link.destination = ElsatorMedia.get_first ();

		edit_link.create (root_object);

		editor_link = edit_link;
	}
}
