/*
 * Places a hotspot link in a 360 scene and drives it over media time. create turns the percent
 * offsets into a point on a sphere and builds the link through create_link, adding a right-eye
 * copy for stereoscopic media. When the hotspot needs them, create also builds the confirm dialog
 * and the download panel at the same u, v. A press then goes from the dialog to the download to
 * on_next, skipping any step that is not required, and hide and cancel toggle both eye copies
 * together. update takes the current time and shows, hides, auto-presses and closes the hotspot by
 * its time fields, guarded by flags that reset_on_create clears.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using System;
using RTLTMPro;
using UnityEngine.UI;

public class ElsatorBase3d : ElsatorBase
{
    /// <summary>
    /// Percent of the panorama width; create divides it by 100, so 50 gives u = 0.5.
    /// </summary>
    public float offset_x_ratio;
    public float offset_y_ratio;

    public string effect_show_start = "none";
    public string effect_show_end = "none";
    public string effect_play_start = "none";
    public string effect_play_end = "none";

    /// <summary>
    /// Built in create only when dialog_required was true at that moment; on_press calls
    /// dialog.open on the same condition, so the two checks must agree.
    /// </summary>
    protected ElsatorDialog dialog;
    protected ElsatorDownload download;

    protected GameObject link_object;
    protected GameObject link_object_right;
    /// <summary>
    /// While true, update skips every timed event; set_should_create sets it and create clears it.
    /// </summary>
    protected bool should_create;

    public bool use_show_start;
    public float show_start;
    bool show_started = false;

    public bool use_show_end;
    public float show_end;

    public bool use_play_start;
    public float play_start;
    bool play_started = false;

    public bool use_play_end;
    public float play_end;
    bool play_ended = false;

    /// <summary>
    /// create divides this by 10000, adds it to u for the left eye and subtracts it for the right:
    /// 20 gives u ± 0.002.
    /// </summary>
    public float stereo_distance;

    public float size = 80;
    public float on_focus_size_gain = 1f;
    public float on_focus_image_size = 100;

    public string label = string.Empty;
    public int label_size = 14;
    public int label_font = 0;

    protected FocusData local_focus;

    public void set_should_create ()
    {
        should_create = true;
    }

    public bool is_should_create ()
    {
        return should_create;
    }

    /// <summary>
    /// Called on every create so show_start, play_start and play_end can fire again after a rebuild.
    /// </summary>
    private void reset_on_create ()
    {
        should_create = false;
        show_started = false;
        play_started = false;
        play_ended = false;
    }

    public virtual void create (GameObject parent = null)
    {
		// create relies on create_link being overridden to return a GameObject; the base version
		// returns null, and on_hide and on_cancel use link_object without a null check.
		float u = offset_x_ratio / 100;
		float v = offset_y_ratio / 100;

		Vector3 center_position = CardboardUtils.uv_to_spherical (500, u, v);
        link_object = create_link (center_position, parent);

	    if (ElsatorMedia.active_media != null && ElsatorMedia.active_media.is_stereoscopic ()) {
			VRUtils.set_layer (link_object, VRUtils.left_eye_layer_id);

			// Both eye copies are created at center_position and then moved; the left copy is the
			// object made above.
			Vector3 left_position = CardboardUtils.uv_to_spherical (500, u + stereo_distance / 10000, v);
	      	link_object.transform.localPosition = left_position;
            
			Vector3 right_position = CardboardUtils.uv_to_spherical (500, u - stereo_distance / 10000, v);
			link_object_right = create_link (center_position, parent);
			VRUtils.set_layer (link_object_right, VRUtils.right_eye_layer_id);
			link_object_right.transform.localPosition = right_position;
       	}

        // Reset after the objects are built so update can fire the timed events again for the new
        // objects.
        reset_on_create ();

        if (dialog_required ()) {

			dialog = new ElsatorDialog (u, v, parent);
        }

        if (download_required ().required) {
			download = new ElsatorDownload (u, v, parent);
        }

        // A hotspot with a show time starts hidden; on_show_start, called from update, makes it
        // visible.
        if (use_show_start) {
            on_hide ();
        }
    }

    public virtual GameObject create_link (Vector3 position, GameObject parent)
    {
        return null;
    }

    /* Event Handlers */

    protected virtual void on_press ()
    {
        // The branches are exclusive: dialog first, otherwise download, otherwise straight to
        // on_next. reset_filling and on_hide run before a panel opens, and on_cancel from either
        // panel shows the hotspot again.
        track_google_analytics ();

        if (dialog_required ()) {
            Debug.Log ("dialog_required: true");
            
            reset_filling ();
            on_hide ();

            // Yes in the dialog leads to on_download, which opens the download panel; that panel
            // calls on_next once its files finish.
            dialog.open (download_required (), on_download, on_cancel);
        } else if (download_required ().required) {
            Debug.Log ("download_required: true");

            reset_filling ();
            on_hide ();

            on_download ();
        } else {
            Debug.Log ("on_next: true");

            on_next ();
        }
    }

	protected virtual void on_press_close()
	{
		
	}

    protected virtual void on_download () {
        // Assumes download was built in create; the request is computed again here rather than
        // reused from the dialog.
        download.open (download_required (), on_next, on_cancel);
    }

    protected virtual void on_next()
    {
        
    }

    protected void update_icon_object (GameObject go, ElsatorFile icon_file)
    {
        HotspotHolder holder = go.GetComponent<HotspotHolder> ();

        if (icon_file.element == "image") {
            holder.icon.enabled = true;
            // Only "image" icons are handled; other element types leave the icon as it was.
            icon_file.assign_image (holder.icon, true, (raw_image) => {                
                if (raw_image != null) {

                    float default_raw_image_height = 80;
                    // The height scales from 80 by icon_size as a percent: an icon_size of 50
                    // gives 40.
                    raw_image.adjust_ratio(default_raw_image_height * this.icon_size / 100f);

                }
            });
        }       
    }
    
    protected virtual  void icon_update(GameObject go)
    {
        if (icon != null) {
            update_icon_object (go, icon);
        }
    }

    protected virtual void on_focus (GameObject target, FocusData focus)
    {
        // size is a percent: a size of 80 and a gain of 1.5 give a uniform scale of 1.2, and
        // on_focus_off restores 0.8.
        float scale = this.on_focus_size_gain * (this.size / 100);
        target.transform.localScale = new Vector3 (scale, scale, scale);

        if (on_focus_image != null) {
            update_icon_object (target, on_focus_image);
        }
    }

    protected virtual void on_focus_off (GameObject target, FocusData focus)
    {
        float s = this.size / 100;
        target.transform.localScale = new Vector3 (s, s, s);

        // The normal icon is restored only when a focus image replaced it, and only if icon is
        // set.
        if (on_focus_image != null) {
            icon_update(target);
        }
    }

    /// <summary>
    /// The right-eye copy of stereo media is toggled with the link object.
    /// </summary>
    protected void on_hide ()
    {
        link_object.SetActive (false);
        if (link_object_right != null) {
            link_object_right.SetActive (false);
        }
    }

    protected void on_cancel ()
    {
        link_object.SetActive (true);
        if (link_object_right != null) {
            link_object_right.SetActive (true);
        }
    }

    /* Controller */

    protected void reset_filling()
    {
        if (local_focus != null) {
            local_focus.reset_filling ();
        }
    }

    /// <summary>
    /// current_time is compared with a strict greater-than against each time cast to int, so
    /// fractional times are truncated. Show end is checked again on every frame; show start, play
    /// start and play end fire only once per create, so a hotspot hidden by a press stays hidden.
    /// </summary>
    public virtual void update (int current_time = 0)
    {
        if (download != null) {
            download.update ();
        }   

        if (should_create == false && link_object != null) {

            // The times are cast to int, so a show_start of 10.9 becomes 10 and the hotspot
            // appears at time 11, not 10.
            if (use_show_start && show_started == false && current_time > (int)show_start) {
                show_started = true;
                on_show_start ();
            }

            // This check has no flag, so on_hide runs on every update after show_end.
            if (use_show_end && current_time > (int)show_end) {
                on_show_end ();
            }

            // The auto-press fires only while the link is visible; if it is hidden when play_start
            // passes, the press waits until it is shown again.
            if (link_object.activeSelf) {

                if (use_play_start && play_started == false && current_time > (int)play_start) {
                    play_started = true;
                    on_press ();
                }
            }

            // Unlike play start, this check ignores visibility.
            if (use_play_end && play_ended == false && current_time > (int)play_end) {
                play_ended = true;
                on_press_close ();
            }
        }
    }

    public virtual void destroy ()
    {
        if (link_object != null) {
            UnityEngine.Object.Destroy (link_object);
            link_object = null;
        }

        if (link_object_right != null) {
            UnityEngine.Object.Destroy (link_object_right);
        }

        if (dialog != null) {
            dialog.destroy ();
        }

        if (download != null) {
            download.destroy ();
        }
    }

    protected virtual void on_show_start ()
    {
        on_cancel ();
    }

    protected virtual void on_show_end ()
    {
        on_hide ();
    }

    protected void apply_parent (GameObject parent, GameObject go, Vector3 position)
    {
    		// Without a parent hotspot the object goes under parent at position.
    		if (parent_hotspot == null) {
            go.transform.SetParent (parent != null ? parent.transform : null);
            go.transform.localPosition = position;
  	  	} else if (parent_hotspot.opened != null) {
            go.transform.SetParent (parent != null ? parent.transform : null);
            go.transform.localPosition = position;

            // SetParent keeps the world position by default, so the object stays where position
            // put it under parent but now moves with the parent hotspot's opened object.
            go.transform.SetParent (parent_hotspot.opened.transform);
  	  	} else {
  	  		// hidden. Don't create anything.
  		}
  	}
}
