/*
 * Home screen that, on start, stops music, resets Core settings, then calls the overridable
 * init_ui and init_events hooks. The base init_events wires "on_start_vr" to ElsatorMedia.start.
 */
using UnityEngine;

public class elsator_home:elsator_base
{
	public elsator_home ()
	{
	}
		
	//--------------------------------------------------------------------------------
	// overriding methods
	//--------------------------------------------------------------------------------
	public override void on_start ()
	{
		base.on_start ();
		stop_music ();
		
		Core.get_instance ().reset_settings ();
		init_ui ();

		init_events ();
	}
	public override void on_finish(){
		base.on_finish ();
	}

	/// <summary>
	/// Empty hook for subclasses; it is called before init_events.
	/// </summary>
	protected virtual void init_ui(){}
	protected virtual void init_events(){
		EventManager.get_instance ().add_callback ("on_start_vr", (d) => {ElsatorMedia.start();});
	}
}
