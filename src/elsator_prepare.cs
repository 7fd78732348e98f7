/*
 * Pre-play screen for the movie path stored in Core. On start it classifies the player mode from
 * the path alone, registers "on_play" to go to the options screen, shows the file name, and
 * requests a thumbnail. When the thumbnail texture arrives, the mode is classified again with it
 * and applied through sync_player_mode.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class elsator_prepare : elsator_base
{
	VideoThumbnailRawImage video_thumbnail_manager;

	public elsator_prepare ()
	{
	}

	//--------------------------------------------------------------------------------
	// overriding methods
	//--------------------------------------------------------------------------------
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
		init_mode ();
		init_events ();
		init_text ();
		init_thumbnail ();
	}

	private void init_mode ()
	{
		// With no texture yet, the mode is classified from the path alone; the thumbnail callback
		// replaces this result later.
		Core.get_instance ().active_player_mode = VRUtils.classify (null, Core.get_instance ().active_movie_path);
	}

	private void init_events ()
	{
		EventManager.get_instance ().add_callback ("on_play", on_play); 
	}
		
	private void init_text ()
	{
		GameObject obj = GameObject.Find ("movie_file_name_text");
		obj.GetComponent<Text> ().text = Path.GetFileName (Core.get_instance().active_movie_path);
	}

	private void init_thumbnail ()
	{
		GameObject result = new GameObject ("onPostExecute");
		video_thumbnail_manager = result.AddComponent<VideoThumbnailRawImage> ();

		GameObject image = GameObject.Find ("thumbnail_raw_image");
		video_thumbnail_manager.load_thumbnail (
			Core.get_instance().active_movie_path,
			image,
			(texture) => {
				Core.get_instance().active_player_mode = VRUtils.classify(texture, Core.get_instance().active_movie_path);
				// The updated mode is only stored until this sync call applies it.
				Core.get_instance().sync_player_mode();
			});
	}

	public void on_play (object data)
	{
		Router.get_instance().nagivate("elsator_options");
	}

	public override void on_gui ()
	{
		base.on_gui ();
	}
}
