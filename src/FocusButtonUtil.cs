/*
 * Builds gaze-activated buttons from prefabs in Resources. create_focus_button instantiates a
 * prefab, scales it from radius and copies the timing, callbacks and flags onto its
 * FocusButtonBehaviour. create_generic_button builds on it with a fixed prefab, an icon texture,
 * an optional thumbnail and a text label. It routes the press to a named EventManager event, then
 * links the button to the core's shared focus behaviour when one is set.
 */
using UnityEngine;
using System;
using UnityEngine.UI;


public class FocusButtonUtil {


	public static GameObject create_focus_button(Vector3 position,
		                                Action<GameObject> on_pressed_action,
		                                float speed=2f,
		                                float radius=100f,
		                                string prefab="Prefabs/FocusButtonCircle",
		                                bool debug=false,
		                                Action<GameObject,FocusData> on_active_action=null,
		                                Action<GameObject,FocusData> on_inactive_action=null,
		                                Action<GameObject,FocusData> on_focus_action=null, 
		                                Action<GameObject,FocusData> on_defocus_action=null,
		                                bool refocus=false,
		                                bool continuous=false)
	{
		var prefab_object = Resources.Load (prefab) as GameObject;

		GameObject obj = (GameObject)GameObject.Instantiate (prefab_object, position, Quaternion.identity);
		// Radius is taken as a percentage: 100 gives scale 1 and 50 gives 0.5.
		obj.transform.localScale = new Vector3 (radius/100f, radius/100f, radius/100f);

		// The prefab must carry a FocusButtonBehaviour, otherwise target is null and the
		// assignments below throw.
		var target = obj.GetComponent <FocusButtonBehaviour> ();
		target.speed = speed;
		target.radius = radius;
		target.on_pressed_action = on_pressed_action;
		target.on_active_action = on_active_action;
		target.on_inactive_action = on_inactive_action;
		target.on_focus_action = on_focus_action;
		target.on_defocus_action = on_defocus_action;
		target.enable_debug = debug;
		target.refocus = refocus;
		target.continuous = continuous;

		return obj;
	}

	public static GameObject create_generic_button(Vector3 position,float duration,float focus_size,string icon_path,Vector3 icon_scale,string eventname,string label,int font_size,GameObject parent=null,string local_thumbnail_path="",object instance=null){
		// The event name is captured, so every press runs the same named event with the button as
		// its argument; duration is passed in as speed.
		var focushandler=create_focus_button (position,new Action<GameObject> ( (target)=>{
			EventManager.get_instance().execute(eventname,target);
		}),speed:duration,
			radius:focus_size,
			prefab: "Prefabs/FocusButtonElsatorButton",
			debug: false,
			on_active_action: (target,focus)=>{
			},
			on_inactive_action: (target,focus)=>{
			},
			refocus: true
		);

		if (parent != null) {
			focushandler.transform.parent=parent.transform;
		}

		// The prefab must contain a child named GameObject holding a child named Plane.
		var icon=focushandler.transform.Find("GameObject").Find("Plane").gameObject;
		icon.transform.localScale=icon_scale;
		icon.GetComponent<Renderer>().material.mainTexture=Resources.Load(icon_path) as Texture2D;

		// The thumbnail is loaded onto the same icon after the default texture has been assigned.
		if (local_thumbnail_path != string.Empty) {
			ElsatorSceneLevel.get_active ().video_thumbnail_manager.load_thumbnail (
				local_thumbnail_path,
				icon
			);
		}

		var text = focushandler.GetComponentInChildren<Text> ();
		if (text != null) {
			text.text = label;
			text.fontSize = font_size;
		}


		// Runs after parenting, so the linked behaviour is set on the finished button.
		apply_focus (focushandler);

		if (instance != null) {
			focushandler.SetInstance (instance);
		}

		return focushandler;
	}

	/// <summary>
	/// When the core has a focus behaviour, the button must have a
	/// FocusButtonDependOnOtherBehaviour component to receive it.
	/// </summary>
	static void apply_focus (GameObject button)
	{
		if (Core.get_instance ().focus_behaviour != null) {
			var fdob = button.GetComponent<FocusButtonDependOnOtherBehaviour> ();
			fdob.focus_behaviour = Core.get_instance().focus_behaviour;
		}
	}

}
