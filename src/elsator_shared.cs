/*
 * Shared-movie list backed by Parse. If Parse is not initialised, on_start does nothing. Otherwise
 * it wires item clicks, finds the list and the loading object, clears the list and requests
 * movies. Request callbacks only set dirty; on_update then adds new valid movies and asks for more
 * whenever every item is displayed and no request is running. The loading object is shown while
 * Movie.in_communication is true.
 */
using UnityEngine;
using Parse;

public class elsator_shared : elsator_base
{
	/// <summary>
	/// Set by the get_movies callbacks and cleared by on_update, which rebuilds the list at most
	/// once per frame.
	/// </summary>
	bool dirty = false;

	uGUIListGeneric shared_list;
	GameObject loading;

	public elsator_shared ()
	{

	}

	public override void on_start ()
	{
		base.on_start ();

		// Returning early leaves shared_list and loading null; on_update still runs, and its
		// helpers check for null.
		if (!ParseUtils.get_instance ().is_initailzed ())
			return;

		init_events ();
		init_ui ();
		reload ();
	}
		
	public override void on_update ()
	{
		base.on_update ();
		if (dirty) {
			dirty = false;
			update_ui ();
		}

		append_if_all_displayed ();
		sync_loading ();
	}

	private void init_events ()
	{
		EventManager.get_instance ().add_callback ("on_shared_item", (d) => {
			// The clicked row carries its Movie; its path and mode are copied into Core before
			// "on_cinema" fires.
			var movie = InstanceHolderExtension.GetInstance<Movie> ((GameObject)d);
			Core.get_instance ().active_movie_path = movie.path;
			Core.get_instance ().active_player_mode = movie.get_mode ();
			Core.get_instance ().active_shared_movie = true;
			EventManager.get_instance ().execute ("on_cinema", null);
		});
	}

	private void init_ui ()
	{
		shared_list = GameObject.Find ("shared_list").GetComponent<uGUIListGeneric> ();
		loading = GameObject.Find ("loading");
	}

	private void reload ()
	{
		shared_list.clear_children ();
		Movie.get_movies (() => {
			dirty = true;
		}, true);
	}

	private void append_if_all_displayed ()
	{
		// More movies are requested only when no request is in flight and every current item is
		// displayed.
		if (!Movie.in_communication && shared_list != null && shared_list.is_all_displayed ()) {
			Movie.get_movies (() => {
				dirty = true;
			}, false);
		}
	}

	private void update_ui ()
	{
		foreach (var instance in Movie.instances) {
			// Instances already listed are skipped, so repeated updates do not add duplicates;
			// instances with an invalid URL are never listed.
			if (instance.check_valid_url () && !shared_list.contains_child (instance)) {
				Debug.Log (instance.s3_path);
				instance.get_ui_instance ().set_dirty ();
				shared_list.add_child (instance);
			}
		}
		shared_list.check_all_displayed ();
	}

	private void sync_loading ()
	{
		if (loading != null) {
			loading.SetActive (Movie.in_communication);
		}
	}
}
