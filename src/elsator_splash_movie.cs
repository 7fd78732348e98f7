/*
 * Splash screen that looks up the branding entry with level id 82. If that entry is a video, it
 * plays on the "screen" object, and the screen moves to "elsator_begin" when the video loops or
 * "on_next" fires. If Core reports dynamic mode, a data update is also started.
 */
using UnityEngine;
using System.Linq;

public class elsator_splash_movie : elsator_base
{
	public elsator_splash_movie ()
	{
	}

	public override void on_start ()
	{
		base.on_start ();
		init_events ();

		Debug.Log (Core.get_instance ().is_dynamic ());
		var branding = DataManager.get_instance ().brandings
			.FirstOrDefault (b => b.branding_level_id == 82);

		GameObject screen = GameObject.Find ("screen");
		if (branding != null && branding.file != null && branding.file.element == "video") {
			branding.file.assign_video (screen, (go) => {
				MediaPlayerCtrl media_player_ctrl = go.GetComponent<MediaPlayerCtrl>();

				float aspect = 16.0f / 9.0f;
				float screenAspect = (float)Screen.width / Screen.height;
				// On a screen narrower than 16:9 the quad keeps 16:9 but shrinks. For example, a
				// 9:16 screen (aspect 0.5625) gives a scale of (0.5625, 0.316, 0.316), which fills
				// the width.
				if (aspect > screenAspect) {
					screen.transform.localScale = new Vector3 (aspect, 1, 1);
					screen.transform.localScale /= (aspect / screenAspect);
				} else {
					screen.transform.localScale = new Vector3 (aspect, 1, 1);
				}
				if (media_player_ctrl != null) {
					media_player_ctrl.Resize();
				}

				if (media_player_ctrl != null)
				{
		            // Either player type ends the splash at its first loop, first moving on and
		            // then stopping playback.
		            media_player_ctrl.on_loop = (m) => {
						on_next();
						m.Stop();
					};
		        }
				RenderHeads.Media.AVProVideo.MediaPlayer media_player = go.GetComponent<RenderHeads.Media.AVProVideo.MediaPlayer>();
				if (media_player != null)
		        {
		            media_player.on_loop = (m) => {
						on_next();
						m.Stop();
					};
		        }
			}, false, true, true);
		}

		if (Core.get_instance ().is_dynamic ()) {
			Core.get_instance ().update_data ();
		}
	}

	private void init_events ()
	{
		EventManager.get_instance ().add_callback ("on_next", (d) => {on_next();});
	}

	private void on_next ()
	{
		Router.get_instance ().nagivate ("elsator_begin");
	}
}
