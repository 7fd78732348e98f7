/*
 * Gaze states for one button: each execute returns the state to use on the next frame, or itself
 * when nothing changes. Idle moves to Increase, Increase moves to Pressed when full or to Decrease
 * when the gaze leaves, and Decrease drains back to Idle. The Increase and Decrease constructors
 * fire the focus and defocus callbacks, so each entry into those states fires its callback once.
 */
using UnityEngine;

//State machine pattern

public class FocusState {

	protected FocusState next;

	public FocusState()
	{
	}

	public virtual void init(){}

	/// <summary>
	/// Returns next when it has been set, otherwise stays in this state.
	/// </summary>
	public virtual FocusState execute(FocusData focus){
		if (next != null) {
			return next;
		}
		return this;
	}

	public virtual void notify(string message){

	}
}

public class FocusStateDecrease : FocusState{
	public FocusStateDecrease(FocusData focus){
		focus.do_on_defocus_action ();
	}
	public override FocusState execute(FocusData focus){

		if (focus.is_active ()) {
			return new FocusStateIncrease (focus);
		} else {
			focus.decrease ();
			if (focus.is_unfilled ()) {
				return new FocusStateIdle ();
			} 
		}

		return base.execute (focus);
	}
}

/// <summary>
/// Idle moves to Increase when focus becomes active, which fires the focus callback.
/// </summary>
public class FocusStateIdle : FocusState{
	public FocusStateIdle(){
	}
	public override FocusState execute(FocusData focus){
		if (focus.is_active ()) {
			return new FocusStateIncrease(focus);
		}
		return base.execute (focus);
	}
}

public class FocusStateIncrease : FocusState{
	public FocusStateIncrease(FocusData focus){
		focus.do_on_focus_action ();
	}
	public override FocusState execute(FocusData focus){
		if (!focus.is_active ()) {
			return new FocusStateDecrease(focus);
		} else {
			focus.increase ();
			if (focus.is_filled ()) {
					focus.do_on_filled_action ();
					// In continuous mode the filling has just been reset, so Pressed returns a new
					// Increase on the next frame and the focus callback fires again.
					return new FocusStatePressed ();
			} 
		}

		return base.execute (focus);
	}
}

public class FocusStatePressed : FocusState{
	public FocusStatePressed(){
	}
	public override FocusState execute(FocusData focus){
		if (focus.continuous) {
			return new FocusStateIncrease (focus);
		} else {
			// With neither continuous nor refocus set, Pressed keeps returning itself through the
			// base method.
			if (focus.refocus && !focus.is_active ()) {
				return new FocusStateDecrease (focus);
			}
		}
		return base.execute (focus);
	}
}
