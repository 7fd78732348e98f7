using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Stands in for the Unity scenes: for a scene name it makes the scene's controller (elsator_*, on an
/// object named after the scene), just the objects that controller finds by name or has set in the
/// inspector, and a "Main Camera". A scene with no controller in src/ loads empty (camera only).
/// Engine calls build inside Engine.build, so fields are set before Awake.
/// </summary>
public static class SceneBuilder
{
	public static void build (string name)
	{
		GameObject cam = camera ();
		switch (name) {
		case "cinema_1": cinema (name, cam); break;
		case "elsator_home": controller<elsator_home> (name); break;
		case "elsator_splash_movie": splash_movie (name); break;
		case "elsator_finder": finder (name); break;
		case "elsator_prepare": prepare (name); break;
		case "elsator_options": options (name); break;
		case "elsator_feedback": feedback (name); break;
		case "elsator_feedback_completed": feedback_completed (name); break;
		case "elsator_shared": shared (name); break;
		case "elsator_picture": controller<elsator_picture> (name); break;
		default: Debug.Log ("scene " + name + ": no controller, empty"); break;
		}
	}

	static void cinema (string name, GameObject cam)
	{
		CardboardHead head = cam.AddComponent<CardboardHead> ();
		GameObject root = make ("root_object");
		// The cinema turns yaw, pitch and roll on three nested objects; the screens hang under roll.
		GameObject yaw = make ("yaw_object");
		GameObject pitch = make ("pitch_object", yaw);
		GameObject roll = make ("roll_object", pitch);
		GameObject qrcode = make ("qrcode_object");

		elsator_cinema c = controller<elsator_cinema> (name);
		c.root_object = root;
		c.yaw_object = yaw;
		c.pitch_object = pitch;
		c.roll_object = roll;
		c.head_component = head;
		c.qrcode_object = qrcode;
	}

	static void splash_movie (string name)
	{
		make ("screen").AddComponent<MeshRenderer> ();
		controller<elsator_splash_movie> (name);
	}

	static void finder (string name)
	{
		GameObject contents = make ("contents_parent");
		contents.AddComponent<RectTransform> ();
		text ("current_path_text");
		controller<elsator_finder> (name).contents_parent = contents;
	}

	static void prepare (string name)
	{
		text ("movie_file_name_text");
		GameObject thumbnail = make ("thumbnail_raw_image");
		thumbnail.AddComponent<RawImage> ();
		thumbnail.AddComponent<MeshRenderer> ();
		controller<elsator_prepare> (name);
	}

	static void options (string name)
	{
		text ("fov_text");
		foreach (string button in new [] { "on_head_track_rich", "on_head_track_rich_rollkiller", "on_head_track_simple", "on_head_track_nothing" }) {
			GameObject go = control (button);
			go.AddComponent<Image> ();
			go.AddComponent<Button> ();
		}
		control ("on_distotion_correction").AddComponent<Toggle> ();
		control ("on_sticky_screen").AddComponent<Toggle> ();
		controller<elsator_options> (name);
	}

	static void feedback (string name)
	{
		make ("loading");
		GameObject send = control ("on_feedback_send");
		send.AddComponent<Image> ();
		send.AddComponent<Button> ();
		text ("feedback_text");
		controller<elsator_feedback> (name);
	}

	static void feedback_completed (string name)
	{
		text ("feedback_result_text");
		controller<elsator_feedback_completed> (name);
	}

	static void shared (string name)
	{
		GameObject list = make ("shared_list");
		list.AddComponent<RectTransform> ();
		list.AddComponent<uGUIListGeneric> ();
		make ("loading");
		controller<elsator_shared> (name);
	}

	//--------------------------------------------------------------------------------
	// helpers
	//--------------------------------------------------------------------------------
	static GameObject camera ()
	{
		GameObject go = new GameObject ("Main Camera");
		go.tag = "MainCamera";
		go.AddComponent<Camera> ();
		return go;
	}

	static T controller<T> (string name) where T : Component
	{
		return make (name).AddComponent<T> ();
	}

	static GameObject make (string name, GameObject parent = null)
	{
		GameObject go = new GameObject (name);
		if (parent != null) {
			go.transform.SetParent (parent.transform);
		}
		return go;
	}

	static Text text (string name)
	{
		return make (name).AddComponent<Text> ();
	}

	/// <summary>A pressable control: raises "name_start" with itself in its first frame.</summary>
	static GameObject control (string name)
	{
		GameObject go = make (name);
		go.AddComponent<SceneControl> ();
		return go;
	}
}
