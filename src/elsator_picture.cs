/*
 * Picture screen that, when "on_picture" fires, opens the device gallery through IntentPlugin.
 */
using UnityEngine;

public class elsator_picture: elsator_base{
	public elsator_picture(){
	}

	public override void on_start(){
		base.on_start ();
		EventManager.get_instance().add_callback("on_picture", on_picture);
	}

	public void on_picture(object data){
		IntentPlugin.get_instance ().open_gallery ();
	}
}
