/*
 * Tracks how far gaze has filled one collider. A manager sets hitted each frame, and update_active
 * turns that flag into active transitions. set_active stores the current filling and a timestamp,
 * and increase and decrease compute the filling from that snapshot plus the elapsed time. This
 * makes the fill depend on time, not on frame count.
 */
using UnityEngine;
using System;

public class FocusData {

	private bool active = false;

	private float filling;
	private float filling_start;
	private float min=0f;
	private float max=1f;

	public bool refocus=false;
	public bool continuous=false;
	public bool hitted = false;

	/// <summary>
	/// Seconds needed to fill from min to max; 2 means 0.5 per second.
	/// </summary>
	private float speed=2f;

	public Collider collider;

	private int activate_time;
	private int deactivate_time;

	private Action on_filled_action;
	private Action<FocusData> on_filling_action;
	private Action<FocusData> on_defilling_action;
	private Action<FocusData> on_focus_action;
	private Action<FocusData> on_defocus_action;

	public FocusData(Collider collider,Action on_filled_action=null,Action<FocusData> on_filling_action=null,Action<FocusData> on_defilling_action=null,Action<FocusData> on_focus_action=null,Action<FocusData> on_defocus_action=null,float speed=2f,bool refocus=false,bool continuous=false){

		this.collider=collider;
		this.on_filled_action = on_filled_action;
		this.on_filling_action = on_filling_action;
		this.on_defilling_action = on_defilling_action;
		this.on_focus_action = on_focus_action;
		this.on_defocus_action = on_defocus_action;

		this.speed = speed;
		this.refocus = refocus;
		this.continuous = continuous;
	}

	public void update(){
		var ray=Camera.main.ViewportPointToRay( new Vector3(0.5f,0.5f,0f) );
		var hits=Physics.RaycastAll(ray);

		bool hit=false;
		foreach(var ray_hit in hits){
			if(ray_hit.collider==collider)
			{
				hit=true;
				break;
			}
		}

	}

	public void update_active(){
		var was_active=is_active();

		// set_active is called only on a change of state, so timestamps restart only at a
		// transition.
		if(this.hitted && !was_active)
			set_active(true);
		else if(!this.hitted && was_active)
			set_active(false);

	}

	public bool is_active(){
		return active;
	}

	public void set_active(bool active){
		this.active = active;
		if (active) {
			// The snapshot lets filling resume from its current value instead of starting again
			// from zero.
			this.filling_start = current_filling();
			this.activate_time = TimeUtils.now_in_milliseconds();
		} else {
			this.filling_start = current_filling();
			this.deactivate_time = TimeUtils.now_in_milliseconds();
		}
	} 

	public void increase(){
		// Example: a start of 0.2, 600 ms elapsed and speed 2 give 0.2 + 0.3 = 0.5. The filling
		// callback fires only while the value stays below max.
		this.filling = this.filling_start + TimeUtils.elapsed_in_milliseconds (activate_time) / 1000f / this.speed;
		if (this.filling > this.max) {
			this.filling = this.max;
		} else {
			if (this.on_filling_action != null)
				this.on_filling_action (this);
		}
	}

	public void decrease(){
		// Unlike increase, the defilling callback fires even on the step that clamps to min.
		this.filling = this.filling_start -  TimeUtils.elapsed_in_milliseconds(deactivate_time)/1000f / this.speed;
		if (this.filling < this.min) {
			this.filling = this.min;
		} 
		if (this.on_defilling_action != null)
			this.on_defilling_action (this);
	}

	public void reset_filling(){
		this.filling = 0f;
	}

	public float current_filling(){
		return this.filling;
	}

	public bool is_filled(){
		if (this.filling >= this.max) {
			return true;
		}
		return false;
	}

	public bool is_unfilled(){
		if (this.filling <= this.min) {
			return true;
		}
		return false;
	}

	public String debug_print(){
		return "Active: " + this.active + " Fill: " + this.filling+" continuous: "+this.continuous;
	}

	public void do_on_filled_action(){
		if (this.on_filled_action != null) {
			// In continuous mode the filling goes back to zero and activation restarts before the
			// callback, so the next fill ramps up from zero.
			if (continuous) {
				this.reset_filling ();
				this.set_active (true);
			}
			this.on_filled_action.Invoke ();
		}
	}

	public void do_on_focus_action(){
		Debug.Log ("do_on_focus_action");
		if (this.on_focus_action != null) {
			this.on_focus_action.Invoke (this);
		}
	}

	public void do_on_defocus_action(){
		Debug.Log ("do_on_defocus_action");
		if (this.on_defocus_action != null) {
			this.on_defocus_action.Invoke (this);
		}
	}
}
