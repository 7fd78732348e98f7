using UnityEngine;
using System;

/// <summary>
/// The gaze button on every focus prefab: owns the FocusData of its SphereCollider, runs the
/// focus state machine each frame and passes the focus on to the feedback behaviours (circle,
/// scale) on its object and children.
/// </summary>
public class FocusButtonBehaviour : MonoBehaviour {
	public Action<GameObject> on_pressed_action;
	public Action<GameObject, FocusData> on_active_action;
	public Action<GameObject, FocusData> on_inactive_action;
	public Action<GameObject, FocusData> on_focus_action;
	public Action<GameObject, FocusData> on_defocus_action;
	public float speed = 2f;
	public float radius = 100f;
	public bool enable_debug = false;
	public bool refocus = false;
	public bool continuous = false;

	public FocusData focus;
	private FocusState state;
	private FocusDataManager manager;

	/// <summary>
	/// The callbacks read the action fields when they fire, so actions set after Start still run.
	/// </summary>
	void Start () {
		focus = new FocusData (GetComponent<SphereCollider> (),
			() => { if (on_pressed_action != null) on_pressed_action (gameObject); },
			(f) => { if (on_active_action != null) on_active_action (gameObject, f); },
			(f) => { if (on_inactive_action != null) on_inactive_action (gameObject, f); },
			(f) => { if (on_focus_action != null) on_focus_action (gameObject, f); },
			(f) => { if (on_defocus_action != null) on_defocus_action (gameObject, f); },
			speed, refocus, continuous);
		state = new FocusStateIdle ();

		manager = FocusDataManager.get_instance ();
		manager.focuses.Add (focus);
	}

	/// <summary>
	/// Shown again, the button starts afresh: idle and empty, so a pressed button can be pressed again.
	/// </summary>
	void OnEnable () {
		if (focus != null) {
			state = new FocusStateIdle ();
			focus.reset_filling ();
			focus.set_active (false);
		}
	}

	void Update () {
		FocusState next = state.execute (focus);
		bool pressed = next is FocusStatePressed && !(state is FocusStatePressed);
		state = next;

		send ("OnFocus", focus);
		if (pressed) {
			send ("OnPressed", null);
		}

		if (enable_debug) {
			Debug.Log (name + " " + focus.debug_print ());
		}
	}

	private void send (string message, object arg) {
		foreach (Transform t in GetComponentsInChildren<Transform> ()) {
			t.gameObject.SendMessage (message, arg, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnDestroy () {
		if (manager != null) {
			manager.focuses.Remove (focus);
		}
	}
}
