/*
 * Feedback screen that reads the "feedback_text" field into Core when "on_feedback_send" fires,
 * hides the send button, and shows a loading icon. If a Parse installation exists, it also saves
 * the text to Parse. One second after the click, on_update moves to the completion screen, which
 * reads the same Core field.
 */
using UnityEngine;
using Parse;
using UnityEngine.UI;

public class elsator_feedback : elsator_base
{
	GameObject loading_icon;
	GameObject on_feedback_send_button;

	bool send_clicked = false;
	int send_clicked_time;

	public elsator_feedback ()
	{
	}

	public override void on_awake ()
	{
		base.on_awake ();
	}

	public override void on_start ()
	{
		base.on_start ();
		init ();
	}

	public override void on_update ()
	{
		base.on_update ();

		// The one-second timer is checked every frame and does not wait for the Parse save to
		// finish.
		if (send_clicked && TimeUtils.elapsed_in_milliseconds (send_clicked_time) > 1000) {
			next ();
		}
	}

	private void init ()
	{
		init_events ();
		init_game_objects ();
	}

	private void init_events ()
	{
		EventManager.get_instance ().add_callback ("on_feedback_send", on_feedback_send);
	}

	private void init_game_objects ()
	{
		loading_icon = GameObject.Find ("loading");
		on_feedback_send_button = GameObject.Find ("on_feedback_send");
		loading_icon.SetActive (false);
	}

	public void on_feedback_send (object data)
	{
		Core.get_instance ().active_feedback_text = GameObject.Find ("feedback_text").GetComponent<Text> ().text;
		// An empty field does nothing, so the button stays visible; text made only of spaces is
		// not empty and is still sent.
		if (Core.get_instance ().active_feedback_text != string.Empty) {
			loading_icon.SetActive (true);
			on_feedback_send_button.SetActive (false);
			if (ParseInstallation.CurrentInstallation != null) {
				save_to_parse (Core.get_instance ().active_feedback_text);
			}

			send_clicked = true;
			send_clicked_time = TimeUtils.now_in_milliseconds ();
		}
	}

	private void next ()
	{
		Router.get_instance ().nagivate ("elsator_feedback_completed");
	}

	private void save_to_parse (string message)
	{
		var parse_object = new ParseObject ("Feedback");
		parse_object ["message"] = message;
		parse_object ["installation"] = ParseInstallation.CurrentInstallation;
		parse_object ["fixed"] = false;
		// The continuation runs when the save task ends, whether it succeeded or failed, and only
		// writes to the log.
		parse_object.SaveAsync ().ContinueWith (t => {
			Debug.Log ("saved");
		});
	}
}
