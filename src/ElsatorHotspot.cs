/*
 * A 3D hotspot that shows a focus button and, when pressed, shows its image or video, audio and
 * text, either in shared scene panels or in a panel of its own. A non-stick hotspot hands itself
 * to Core's active hotspot behaviours when pressed and raises hotspot visibility. A stick hotspot
 * builds a private StickHotspot panel when created. It keeps only the children that match its
 * media kind and layout, and switches between that panel and the link button. The opened_* lists
 * hold the panel's kept behaviours, and create_opened fills them again only after reset.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ElsatorHotspot : ElsatorBase3d {
  public string type = "hotspot";
  public bool use_label = false;
  public bool use_text = false;
  public string text = string.Empty;
  public int text_font = 0;
  public int text_size = 12;

  public string icon_thumbnail_path = string.Empty;
  public string icon_contents_path = string.Empty;
  public string image_thumbnail_path = string.Empty;
  public string image_contents_path = string.Empty;
  public string audio_thumbnail_path = string.Empty;
  public string audio_contents_path = string.Empty;
  public string layout = "default";
  /// <summary>
  /// Image size as a percentage.
  /// </summary>
  public float image_size = 100f;

  /// <summary>
  /// Unused by the code here; position_opened is where the stick panel is placed.
  /// </summary>
  private Vector3 position = Vector3.zero;
  private Vector3 position_opened = Vector3.zero;
  public float offset_x = 0;
  public float offset_y = 0;
  public float offset_x_view = 0;
  public float offset_y_view = 0;

  public bool stick = false;
  public GameObject opened;
  public HotspotAudioBehaviour opened_audio;
  public List<HotspotRawimageBehaviour> opened_rawimages = new List<HotspotRawimageBehaviour>();
  public List<HotspotVideoBehaviour> opened_videos = new List<HotspotVideoBehaviour>();
  public List<HotspotTextBehaviour> opened_texts = new List<HotspotTextBehaviour>();

  /// <summary>
  /// The focus button last pressed; on_next restores its collider radius.
  /// </summary>
  private GameObject last_target;

  public override string get_class_name () {
    return "hotspot";
  }

  /// <summary>
  /// Empties the panel behaviour lists so that a rebuilt panel does not keep references to objects
  /// that no longer exist.
  /// </summary>
  public void reset () {
    opened_rawimages.Clear ();
    opened_videos.Clear ();
    opened_texts.Clear ();
    opened_audio = null;
  }

  public override void create ( GameObject parent=null ) {
    // A second create keeps the panel it built; the lists are cleared only when it is built again.
    if (link_object != null) {
      return;
    }
    reset ();
    base.create (parent);
    
    // Offset ratios are percentages turned into fractions, e.g. 25 becomes 0.25, then mapped onto
    // a sphere of radius 400 for the stick panel.
    float px = offset_x_ratio / 100f;
    float py = offset_y_ratio / 100f;
    if (stick == true) {
      position_opened = CardboardUtils.uv_to_spherical ( 400f, px, py );
      create_opened (position_opened, parent);
    }
  }
  /// <summary>
  /// A stick panel that is open is hidden and the link button shown again before the base close
  /// logic runs.
  /// </summary>
  protected override void on_press_close () {
    if ( is_stick_opened () ) {
      disable_opened ();
    }
    base.on_press_close ();
  }
  private bool is_stick_opened () {
    if (stick && opened != null && opened.activeSelf == true) {
      return true;
    }
    return false;
  }
  /// <summary>
  /// Toggles: closes an open stick panel, otherwise presses the hotspot.
  /// </summary>
  public void on_focus_button_pressed ( GameObject go ) {
    if (is_stick_opened ()) {
      on_press_close ();
    } else {
      on_press ();
    }
  }
  /// <summary>
  /// A stick hotspot closes its own panel; a non-stick one hides the shared panels by setting
  /// visibility to zero.
  /// </summary>
  public void on_hotspot_front_close ( GameObject go ) {
    if (stick) {
      on_press_close ();
    } else {
      Core.get_instance ().hotspot_visiblity = 0;
    }
  }

  protected override void on_download () {
    Debug.Log ("on_download");
    base.on_download ();
  }

  /// <summary>
  /// Both image and audio files are merged, so one request covers every media the hotspot can show.
  /// </summary>
  public override CacheFileRequest download_required () {
    CacheFileRequest cfr_return = new CacheFileRequest ();
    if (image != null) {
      cfr_return.merge ( image, true );
    }
    if (audio != null) {
      cfr_return.merge ( audio, true );
    }
    Debug.Log ("hotspot: download_required ()" + cfr_return.debug_print ());
    return cfr_return;
  }

  /// <summary>
  /// Non-stick hotspots keep the link button visible and point the shared Core behaviours at
  /// themselves. Stick hotspots only open their own panel, and only when it is hidden.
  /// </summary>
  protected override void on_next () {
    if (stick == false) {
      link_object.SetActive (true);
    }

    Debug.Log ("on_hostpot");
    if (stick) {
      if (opened != null) {
        if (opened.activeSelf == false) {
          if (local_focus != null) {
            local_focus.reset_filling ();
          }
          activate_opened ();
        }
      }
    } else {
      if (last_target != null) {
        // Brings the collider back to full size after the focus callbacks halved it, e.g. size 80
        // goes 40 on focus, then back to 80 on press.
        last_target.GetComponent<SphereCollider> ().radius = size;
      }
      Core.get_instance ().hotspot_visiblity = 1f;
      if ( audio != null ) {
        Core.get_instance ().active_hotspot_audio.hotspot = this;
      }
      if ( image != null ) {
        if ( image.element == "image" ) {
          // Shared image panels whose layout matches get this hotspot and the others are cleared.
          // Both kinds have their button pointed here, so a press always resolves to this hotspot.
          foreach (HotspotRawimageBehaviour behaviour in Core.get_instance ().active_hotspot_rawimages) {
            if (behaviour.layout == layout) {
              behaviour.hotspot = this;
              assign_button_instance (behaviour.gameObject);
            } else {
              behaviour.hotspot = null;
              assign_button_instance (behaviour.gameObject);
            }
          }
        } else if ( image.element == "video" ) {
          foreach (HotspotVideoBehaviour behaviour in Core.get_instance ().active_hotspot_videos) {
            if (behaviour.layout == layout) {
              behaviour.hotspot = this;
              assign_button_instance (behaviour.gameObject);
            } else {
              behaviour.hotspot = null;
              assign_button_instance (behaviour.gameObject);
            }
          }
        }
      }
      // Every text panel shows this hotspot, whatever its layout.
      foreach (HotspotTextBehaviour behaviour in Core.get_instance ().active_hotspot_texts) {
        behaviour.hotspot = this;
      }
    }
  }
  /// <summary>
  /// Binds the panel's first child Button, if any, to this hotspot.
  /// </summary>
  private void assign_button_instance ( GameObject go ) {
    Button button = go.GetComponentInChildren<Button> ();
    if (button != null) {
      button.gameObject.SetInstance<ElsatorHotspot> (this);
    }
  }
  public override GameObject create_link ( Vector3 position, GameObject parent ) {
    GameObject hotspot_new = FocusButtonUtil.create_focus_button ( position,
      (target) => {
        last_target = target;
        on_press ();
      },
      ElsatorBranding.get_float (105, 2f),
      this.size,
      "Prefabs/FocusButtonElsatorHotspot", false,
      (target, focus) => {
        target.GetComponent<SphereCollider>().radius = size / 2f;
        local_focus = focus;
      }, (target, focus) => {
        target.GetComponent<SphereCollider> ().radius = size / 2f;
        // Visibility only goes down here, to the current focus filling, so the shared panels fade
        // while this button is focused.
        if (Core.get_instance ().hotspot_visiblity > focus.current_filling () ) {
          Core.get_instance ().hotspot_visiblity = focus.current_filling ();
        }
        local_focus = focus;
      }
    , (target, focus) => {
        on_focus (target, focus);
      }, (target, focus) => {
        on_focus_off (target, focus);
      }, true, false);

    var holder = hotspot_new.GetComponent<HotspotHolder> ();

    holder.label.font = FontManager.load (label_font);
    holder.label_shadow.font = FontManager.load (label_font);
    
    // Scales the label size by 1.25 / 0.8, e.g. label_size 16 gives a font size of 25.
    int label_font_size = (int)(label_size * 1.25f / 0.8f);
    holder.label.fontSize = label_font_size;
    holder.label_shadow.fontSize = label_font_size;

    if (use_label) {
      holder.label.text = label;
      holder.label_shadow.text = label;
    } else {
      holder.label.text = string.Empty;
      holder.label_shadow.text = string.Empty;
    }

    icon_update (hotspot_new);

    apply_parent (parent, hotspot_new, position);

    Button button = hotspot_new.GetComponentInChildren<Button>();

    button.gameObject.SetInstance( this );

    return hotspot_new;
  }
  /// <summary>
  /// Position is set as localPosition after parenting, so it is relative to the parent. The panel
  /// is turned toward the main camera as it is when built.
  /// </summary>
  private void create_opened(Vector3 position, GameObject parent){
    GameObject prefab = Resources.Load ("Prefabs/StickHotspot") as GameObject;
    opened = (GameObject)GameObject.Instantiate ( prefab, position, Quaternion.identity);
    opened.transform.SetParent (parent != null ? parent.transform : null);
    opened.transform.localPosition = position;

    opened.transform.LookAt (Camera.main.transform.position);

    var rawimages = new List<HotspotRawimageBehaviour> (opened.GetComponentsInChildren<HotspotRawimageBehaviour> ());
    var videos = new List<HotspotVideoBehaviour> (opened.GetComponentsInChildren<HotspotVideoBehaviour> ());
    opened_audio = opened.GetComponent<HotspotAudioBehaviour> ();
    opened_texts = new List<HotspotTextBehaviour> (opened.GetComponentsInChildren<HotspotTextBehaviour> ());

    // Every focus button inside the panel closes it when pressed.
    foreach (var item in opened.GetComponentsInChildren<FocusButtonBehaviour> ()) {
      item.on_pressed_action = ( go ) => {
        disable_opened ();
      };
    }

    // Keeps only the behaviours of the image's kind that match this layout and destroys the rest.
    // Without an image, both image and video behaviours are destroyed.
    if (image != null) {
      if (image.element == "image") {
        foreach (HotspotRawimageBehaviour behaviour in rawimages) {
          if (behaviour.layout != layout) {
            GameObject.Destroy (behaviour.gameObject);
          } else {
            opened_rawimages.Add (behaviour);
          }
        }
        foreach (HotspotVideoBehaviour behaviour in videos) {
          GameObject.Destroy (behaviour.gameObject);
        }
      } else if (image.element == "video") {
        foreach (HotspotRawimageBehaviour behaviour in rawimages) {
          GameObject.Destroy (behaviour.gameObject);
        }
        foreach (HotspotVideoBehaviour behaviour in videos) {
          if (behaviour.layout != layout) {
            GameObject.Destroy (behaviour.gameObject);
          } else {
            opened_videos.Add (behaviour);
          }
        }
      }
    } else {
      foreach (HotspotVideoBehaviour behaviour in videos) {
        GameObject.Destroy (behaviour.gameObject);
      }
      foreach (HotspotRawimageBehaviour behaviour in rawimages) {
        GameObject.Destroy (behaviour.gameObject);
      }
    }
    foreach (Button item in opened.GetComponentsInChildren<Button> ()) {
      item.gameObject.SetInstance (this);
    }
    // The default layout keeps CloseDefault, and any other layout keeps CloseFullscreen.
    if(layout == "default"){
      GameObject.Destroy (opened.transform.FindChild ("CloseFullscreen").gameObject);
    } else {
      GameObject.Destroy (opened.transform.FindChild ("CloseDefault").gameObject);
    }
    // The panel starts hidden; activate_opened shows it.
    opened.SetActive (false);
  }
  /// <summary>
  /// Detaches every shared Core panel first, so they do not go on showing a hotspot while this
  /// panel is open.
  /// </summary>
  private void activate_opened(){
    Core.get_instance ().active_hotspot_audio.hotspot = null;
    foreach (HotspotRawimageBehaviour behaviour in Core.get_instance ().active_hotspot_rawimages) {
      behaviour.hotspot = null;
    }
    foreach (HotspotVideoBehaviour behaviour in Core.get_instance ().active_hotspot_videos) {
      behaviour.hotspot = null;
    }
    foreach (HotspotTextBehaviour behaviour in Core.get_instance ().active_hotspot_texts) {
      behaviour.hotspot = null;
    }

    Debug.Log ("activate_opened");

    if (image != null) {
      if (image.element == "image") {
        foreach (HotspotRawimageBehaviour behaviour in opened_rawimages) {
          behaviour.hotspot = this;
        }
      } else if (image.element == "video") {
        foreach (HotspotVideoBehaviour behaviour in opened_videos) {
          behaviour.hotspot = this;
        }
      }
    }
    // Set without a null check, so the panel root must carry a HotspotAudioBehaviour.
    opened_audio.hotspot = this;
    foreach (HotspotTextBehaviour behaviour in opened_texts) {
      behaviour.hotspot = this;
    }
    opened.SetActive (true);
    link_object.SetActive (false);
  }
  /// <summary>
  /// Videos are cleared and detached and audio is cleared when present; image behaviours keep their
  /// hotspot.
  /// </summary>
  private void disable_opened(){
    Debug.Log ("disable_opened ");
    if (image != null) {
      if (image.element == "image") {
      } else if (image.element == "video") {
        foreach (HotspotVideoBehaviour behaviour in opened_videos) {
          behaviour.hotspot = null;
          behaviour.clear ();
        }
      }
    }
    if ( audio != null) {
      opened_audio.clear ();
    }
    opened.SetActive (false);
    link_object.SetActive (true);
  }
  /// <summary>
  /// A stick hotspot closes its panel when its video loops.
  /// </summary>
  public void on_video_loop () {
    if (stick) {
      on_press_close ();
    }
  }
  private void apply_focus ( GameObject button ) {
    if (Core.get_instance ().focus_behaviour != null) {
      FocusButtonDependOnOtherBehaviour focus_button_behaviour = button.GetComponent<FocusButtonDependOnOtherBehaviour>();
      focus_button_behaviour.focus_behaviour = Core.get_instance ().focus_behaviour;
    }
  }
  
  /// <summary>
  /// Destroys the stick panel before the base teardown.
  /// </summary>
  public override void destroy () {
    if (opened != null) {
      GameObject.Destroy (opened);
      opened = null;
    }
    base.destroy ();
  }
  
  private void on_opened_close_pressed (GameObject go) {
    disable_opened ();
  }
}
