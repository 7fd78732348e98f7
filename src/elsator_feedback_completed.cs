/*
 * Completion screen that, on start, puts the feedback text the feedback screen stored in Core into
 * the "feedback_result_text" label.
 */
using UnityEngine;
using UnityEngine.UI;

public class elsator_feedback_completed : elsator_base
{
	public elsator_feedback_completed ()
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

	private void init ()
	{
		init_text ();
	}

	private void init_text ()
	{
		GameObject.Find ("feedback_result_text").GetComponent<Text> ().text = Core.get_instance ().active_feedback_text;
	}
}
