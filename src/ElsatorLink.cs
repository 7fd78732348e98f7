/*
 * A link is a 3D marker shown as a focus button with a label. Once the base class's press handling
 * reaches on_next, the link destroys the pressed button and navigates to its destination. create
 * takes the label from the destination and builds the object only once. create_link builds the
 * button through FocusButtonUtil, with callbacks that resize its collider, drive Core's overlay
 * text and visibility, and forward focus events.
 */
using UnityEngine;
using UnityEngine.UI;
using Parse;
using System;
using com.ootii.Messages;
using DG.Tweening;
public class ElsatorLink : ElsatorBase3d {
	public string type = "link";
	public string icon_thumbnail_path = string.Empty;
	public string icon_contents_path = string.Empty;
	public float offset_x = 0.0f;
	public float offset_y = 0.0f;
	public float offset_x_view = 0.0f;
	public float offset_y_view = 0.0f;
	public bool icon_streaming = false;
	public int label_size = 20;
	public bool label_override = false;

	private GameObject last_target;

	public override string get_class_name () {
		return "link";
	}

	/// <summary>
	/// Unless label_override is set or there is no destination, the label is copied from the
	/// destination on every call, even when the link object already exists and creation is skipped.
	/// </summary>
	public override void create (GameObject parent = null) {
		if (!label_override && destination != null) {
			label = destination.label;
		}
		if (link_object != null) {
			return;
		}
		base.create (parent);
	}

	/// <summary>
	/// The first two focus callbacks both set the collider radius to half of size (size 80 gives
	/// 40) and the overlay visibility to three times the focus filling, so a filling of 0.2 already
	/// gives 0.6. Only the first of them also puts the label into the overlay text.
	/// </summary>
	public override GameObject create_link (Vector3 position, GameObject parent) {
		GameObject link_new = FocusButtonUtil.create_focus_button (
			position,
			new Action<GameObject> (delegate(GameObject target) {
				// Kept so on_next can destroy the button object that was actually pressed.
				last_target = target;
				on_press ();
			}),
			ElsatorBranding.get_float (105, 2f) , this.size, "Prefabs/FocusButtonElsatorLink", false,
			new Action<GameObject, FocusData> (delegate(GameObject target, FocusData focus) {
				target.GetComponent<SphereCollider> ().radius = this.size / 2.0f;
				Core.get_instance ().overlay_text = label;
				Core.get_instance ().overlay_visibility = focus.current_filling () * 3.0f;
			}),
			new Action<GameObject, FocusData> (delegate(GameObject target, FocusData focus) {
				target.GetComponent<SphereCollider> ().radius = this.size / 2.0f;
				Core.get_instance ().overlay_visibility = focus.current_filling () * 3.0f;
			}),
			new Action<GameObject, FocusData> (delegate(GameObject target, FocusData focus) {
				on_focus (target, focus);
			}),
			new Action<GameObject, FocusData> (delegate(GameObject target, FocusData focus) {
				on_focus_off (target, focus);
			}),
			false,
			false
		);

		HotspotHolder holder = link_new.GetComponent<HotspotHolder> ();
		holder.label.text = label;
		holder.label_shadow.text = label;

		// label_size 20 gives 20 * 1.25 / 0.8 = 31.25, and the int cast truncates this to 31.
		int fsize = (int)((label_size * 1.25f) / 0.8f);
		holder.label.fontSize = fsize;
		holder.label_shadow.fontSize = fsize;

		icon_update (link_new);
		apply_parent (parent, link_new, position);

		Button button = link_new.GetComponentInChildren<Button>();
		button.gameObject.SetInstance<ElsatorLink>(this);

		return link_new;
	}

	private void apply_focus (GameObject button) {

		if (Core.get_instance ().focus_behaviour != null) {
			FocusButtonDependOnOtherBehaviour focus_button = button.GetComponent<FocusButtonDependOnOtherBehaviour>();
			focus_button.focus_behaviour = Core.get_instance().focus_behaviour;
		}
	}
	/// <summary>
	/// The base step runs first, then the pressed button is removed, then the destination is
	/// navigated to. Without a press, last_target is null and nothing is destroyed.
	/// </summary>
	protected override void on_next () {
		base.on_next ();
		if (last_target != null) {
			GameObject.Destroy (last_target);
		}
		if (destination != null) {
			destination.navigate ();
		}
	}
	/// <summary>
	/// Ignores its argument and takes the same on_press path as the button's own press callback.
	/// </summary>
	public void on_focus_button_pressed (GameObject go) {
		on_press ();
	}
	/// <summary>
	/// When a destination exists, its download needs are reported in place of this link's own.
	/// </summary>
	public override CacheFileRequest download_required () {
		Debug.Log ("link: download_required() ");
		if (destination != null) {
			return destination.download_required ();
		}
		return base.download_required ();
	}
}
