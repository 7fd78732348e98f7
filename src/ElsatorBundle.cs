/*
 * Loads the project bundle, the raw text that DataManager builds its content from.
 * update_with_using_cache picks one of two paths: the online path fetches the bundle from the CDN
 * and caches it to bundle.txt, and the offline path reads that cache or falls back to default
 * customizes and home. Both online outcomes set ready_to_initialize. update_with_latest fetches
 * the newest bundle through the API behind the updating flag, and on_update finishes that refresh
 * once DataManager reports that it is initialized.
 */
using UnityEngine;
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Threading.Tasks;

public class ElsatorBundle
{
    public string _id = string.Empty;
    public string version_timestamp = string.Empty;
    public string version_viewer = string.Empty;
    public string version_app = string.Empty;

    public ElsatorBundleData data;

    /// <summary>
    /// The last bundle text, from the network or from the cache; update_with_dynamic passes it to
    /// DataManager.
    /// </summary>
    public static string raw_result = string.Empty;
    public static string bundle_hash = string.Empty;

    /// <summary>
    /// Guards update_with_latest against overlapping requests; only on_update clears it.
    /// </summary>
    public static bool updating = false;

    private static string bundle_cache_name = "bundle.txt";

    public static void update_with_using_cache (string bundle_hash)
    {
        ElsatorBundle.bundle_hash = bundle_hash;

        Debug.Log (Application.internetReachability);

        if (Application.internetReachability == NetworkReachability.NotReachable) {
            ElsatorBundle.update_offline ();
        } else {
            ElsatorBundle.update_online ();
        }
    }

    public static string to_url ()
    {
        // The appended UTC timestamp makes each URL different, so a response is not served from a
        // cached copy.
        return Core.get_instance ().get_cdn_url ()  + "/bundles/" + bundle_hash + "?" + DateUtils.to_safe_string(DateTime.UtcNow);
    }

    private static System.Threading.Tasks.Task<string> update_online ()
    {
        string url = to_url ();

        // The continuation returns the original task and Unwrap yields it, so callers see the HTTP
        // result or its fault.
        return HttpTask.get_async (url).ContinueWith<Task<string>> (t => {
            Debug.Log (t);

            if (t.Exception != null) {
                // On failure the app switches to offline and is still allowed to initialize;
                // raw_result keeps whatever it held before.
                Core.get_instance ().offline = true;
                DataManager.get_instance ().ready_to_initialize = true;

                Debug.Log (t.Exception.ToString ());
            } else {
                raw_result = t.Result;
                // Saved before initialization is signalled, so the offline path has this bundle
                // next time.
                save_to_cache ();

                DataManager.get_instance ().ready_to_initialize = true;
            }

            return t;
        }).Unwrap ();
    }
    
    private static void save_to_cache ()
    {
        file_io_unity.get_instance ().WriteText (bundle_cache_name, raw_result);
    }

    private static void load_from_cache ()
    {
        raw_result = file_io_unity.get_instance ().ReadText (bundle_cache_name);
    }

    private static bool cache_exist ()
    {
        return file_io_unity.get_instance ().Exists (bundle_cache_name);
    }

    public static void update_offline ()
    {
		Debug.Log ("update_offline");

		if (cache_exist ()) {
            Debug.Log ("cache exist");
            load_from_cache ();
            update_with_dynamic ();
        } else {
            Debug.Log ("no cache");
            DataManager.get_instance ().init_customizes ();
			EventManager.get_instance ().execute ("on_home", null);
        }
    }

    public static void init_customizes ()
    {
        // A failed fetch in update_online sets offline, which sends this call to the cached
        // bundle.
        if (Core.get_instance ().is_offline ()) {
            ElsatorBundle.update_offline ();
        } else {
            update_with_dynamic ();
        }
    }

    private static void update_with_dynamic()
    {
        DataManager.get_instance ().init_customizes_with_bundle (raw_result);
    }

    public static void update_with_latest(string project_id)
    {
		Debug.Log ("update_with_latest");

        if (updating == false) {
            updating = true;

            // Cleared so on_update waits for the new bundle to load before acting.
            DataManager.get_instance ().initialized = false;
            
            Dictionary<string, string> parameters = new Dictionary<string, string> ();
            parameters ["project_id"] = project_id;
            ApiManager.get_instance ().post ("api/bundle/get_latest", parameters, (string bundle) => {
                Debug.Log ("Done: " + bundle);
                DataManager.get_instance ().init_customizes_with_bundle (bundle);
            });
        }
    }

    public static void on_update ()
    {
        if (updating == true && DataManager.get_instance ().initialized ) {
            Debug.Log ("DataManager.get_instance ().initialized ");
            
            updating = false;
            
            DataManager.get_instance ().ensure_files ();
            
            // With a cinema open, links are added again to its first media; otherwise the app
            // returns home.
            if (elsator_cinema.active != null) {
                elsator_cinema.active.add_link_to_first_media ();
            } else {
				Core.get_instance ().to_home (false);
            }
        }
    }
}
