using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The viewing log: while a media shows, where the head looks relative to roll_object (the
/// screens' parent), sampled ten times a second by a Log component on a kept "log" object; stored
/// as JSON (media id, seconds, samples) under persistentDataPath when the log completes.
/// </summary>
public class Log : MonoBehaviour {
	private static Log sampler;
	private static GameObject roll_object;
	private static GameObject head_object;
	private static ElsatorMedia media;
	private static DateTime started;
	private static DateTime last_sample;
	private static List<object> samples = new List<object> ();

	/// <summary>
	/// A log still running (the media looped or changed without an end) is completed first.
	/// head_component is not needed: the head object's rotation is the view.
	/// </summary>
	public static void logging_start (GameObject roll, GameObject head, CardboardHead head_component, ElsatorMedia target_media) {
		logging_complete ();

		roll_object = roll;
		head_object = head;
		media = target_media;
		started = DateTime.Now;
		last_sample = DateTime.MinValue;

		if (sampler == null) {
			GameObject go = new GameObject ("log");
			GameObject.DontDestroyOnLoad (go);
			sampler = go.AddComponent<Log> ();
		}
		Debug.Log ("Log: start " + media._id);
	}

	public static void logging_complete () {
		if (media == null) {
			return;
		}

		string text = System.Text.Json.JsonSerializer.Serialize (new {
			media_id = media._id,
			started = started.ToString ("o"),
			seconds = Math.Round ((DateTime.Now - started).TotalSeconds, 2),
			samples = samples
		});
		string file_name = "log_" + started.ToString ("yyyyMMdd_HHmmss_fff") + ".json";
		file_io_unity.get_instance ().WriteText (file_name, text);
		Debug.Log ("Log: complete " + file_name + " " + samples.Count + " samples");

		media = null;
		samples = new List<object> ();
	}

	/// <summary>
	/// yaw is degrees to the right of roll_object's forward, pitch degrees above it.
	/// </summary>
	void Update () {
		if (media == null || roll_object == null || head_object == null || (DateTime.Now - last_sample).TotalSeconds < 0.1) {
			return;
		}
		last_sample = DateTime.Now;

		Vector3 direction = Quaternion.Inverse (roll_object.transform.rotation) * head_object.transform.forward;
		samples.Add (new {
			time = Math.Round ((last_sample - started).TotalSeconds, 2),
			yaw = Math.Round (Mathf.Atan2 (direction.x, direction.z) * Mathf.Rad2Deg, 1),
			pitch = Math.Round (Math.Asin (Mathf.Clamp (direction.y, -1f, 1f)) * Mathf.Rad2Deg, 1)
		});
	}
}
