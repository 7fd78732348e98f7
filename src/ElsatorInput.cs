/*
 * A 3D input button that moves to its next state on each press and shows the icon for that state.
 * When it and its related inputs all sit on their target states, it navigates to its destination.
 */
using UnityEngine;
using UnityEngine.UI;

public class ElsatorInput : ElsatorBase3d {
  public string type = "input";
  public bool use_label = true;
  public string icon_thumbnail_path = string.Empty;
  public string icon_contents_path = string.Empty;
  public float icon_size = 100f;
  public float size = 80f;
  public string input_type = "button";
  public bool icon_streaming = false;
  
  public float offset_x = 0;
  public float offset_y = 0;
  public float offset_x_view = 0;
  public float offset_y_view = 0;

  public int input_count = 0;
  public int input_default = 0;
  public int input_target = 0;

  /// <summary>
  /// Current state index, from 0 to input_count - 1; it also picks the entry in icons.
  /// </summary>
  public int input_value;

  private GameObject last_target;
  private HotspotHolder holder;

  public ElsatorInput () {
  }

  public override string get_class_name () {
    return "input";
  }
  
  /// <summary>
  /// input_value goes back to input_default only on the first build, because later calls return
  /// early.
  /// </summary>
  public override void create ( GameObject parent=null ) {
    if (link_object != null) {
      return;
    }
    input_value = input_default;

    base.create (parent);
  }

  public override GameObject create_link ( Vector3 position, GameObject parent ) {
    Debug.Log ("create_input");

    GameObject input_new = FocusButtonUtil.create_focus_button ( position,
      (target) => {
        last_target = target;
        on_press ();
      },
      ElsatorBranding.get_float (105, 2f),
      size,
      "Prefabs/FocusButtonElsatorInput", false,
      (target, focus) => {
        target.GetComponent<SphereCollider>().radius = size / 2;
        Core.get_instance ().overlay_text = destination != null ? destination.label : string.Empty;
        // Overlay fades in three times faster than the focus fills, e.g. a filling of 0.2 gives
        // visibility 0.6.
        Core.get_instance ().overlay_visibility = focus.current_filling () * 3;
      },
      (target, focus) => {
        target.GetComponent<SphereCollider> ().radius = size / 2;
        Core.get_instance ().overlay_visibility = focus.current_filling () * 3;
      }, (target, focus) => {
      }, (target, focus) => {
      }, true, true);
    holder = input_new.GetComponent<HotspotHolder>();
    update_look_and_feel ();

    apply_parent (parent, input_new, position);

    Button button = input_new.GetComponentInChildren<Button>();

    button.gameObject.SetInstance( this );

    return input_new;
  }
  private void apply_focus ( GameObject button ) {
    if (Core.get_instance ().focus_behaviour != null) {
      FocusButtonDependOnOtherBehaviour focus_button_behaviour = button.GetComponent<FocusButtonDependOnOtherBehaviour>();
      focus_button_behaviour.focus_behaviour = Core.get_instance ().focus_behaviour;
    }
  }

  /// <summary>
  /// The state moves forward and the icon is redrawn before the navigation check, so the check sees
  /// the new state.
  /// </summary>
  protected override void on_next(){
    update_input_value ();
    update_look_and_feel ();
    apply_effect ();
    if (is_all_true()) {
      on_naviate ();
    }
  }

  private void apply_effect () {
    if (effect_press != null) {
      effect_press.apply ();
    }
  }

  private void update_look_and_feel () {
    if (holder == null) {
      return;
    }
    string label_text = use_label ? label : string.Empty;
    holder.label.text = label_text;
    holder.label_shadow.text = label_text;
    // The icon size is taken from the 80-unit default each call, e.g. icon_size 50 gives 40.
    holder.icon.rectTransform.sizeDelta = new Vector2 (80f, 80f) * icon_size / 100f;
    Debug.Log ("icons [input_value] : ");
    // icons needs an entry for every state index input_value can reach.
    Debug.Log (icons[input_value]);
    if( icons[input_value] != null ){
      icons[input_value].assign_image ( holder.icon, true );
    }
  }
  /// <summary>
  /// Wraps around, e.g. with input_count 3 the state goes 0, 1, 2, 0; with a count of 0 or 1 it
  /// stays 0.
  /// </summary>
  private void update_input_value () {
    input_value++;
    if (input_value >= input_count) {
      input_value = 0;
    }
  }

  public override bool is_true () {
    return input_value == input_target;
  }

  /// <summary>
  /// Hands off to relative_input when one is set; otherwise every related input and this one must
  /// be on target.
  /// </summary>
  private bool is_all_true () {
    if (relative_input != null) {
      return relative_input.is_all_true ();
    }
    foreach (var item in relative_inputs) {
      if (item.is_true () == false) {
        return false;
      }
    }
    return is_true ();
  }

  /// <summary>
  /// Removes the pressed button object before going to the destination.
  /// </summary>
  private void on_naviate () {
    if (last_target != null) {
      GameObject.Destroy (last_target);
    }
    if (destination != null) {
      destination.navigate ();
    }
  }

  public void on_focus_button_pressed ( GameObject go ) {
    on_press ();
  }
  /// <summary>
  /// Prefetches the destination's downloads when there is one, so navigation can proceed without
  /// waiting on them.
  /// </summary>
  public override CacheFileRequest download_required () {
    Debug.Log ("input: download_required() " );
    if (destination != null) {
      return destination.download_required ();
    } else {
      return base.download_required ();
    }
  }
}
