/*
 * A lazily created singleton records each loaded movie's screen object and its MediaPlayerCtrl
 * under the movie's path. load sets a screen's default material and adds a player. play, stop,
 * standby and is_end then act on entries by path. is_ready and on_gui scan every entry, and
 * on_destroy destroys the screens and empties both maps.
 */
using System.Collections.Generic;

using UnityEngine;


public class EasyMovieTextureManager {

	/// <summary>
	/// Kept in step with loaded_movie_players: load writes both under the same key, and on_destroy
	/// clears both.
	/// </summary>
	private Dictionary<string, GameObject> loaded_movies = new Dictionary<string, GameObject>();
	private Dictionary<string, MediaPlayerCtrl> loaded_movie_players = new Dictionary<string, MediaPlayerCtrl>();

	private EasyMovieTextureManager() {
	}
	// MonoBehaviourがあるのでシングルトン
	protected static EasyMovieTextureManager instance = null;
    // 初期化。インスタンス化する際に、裏で処理が隠蔽される様にする。

	public Material load_and_play(string path, bool loop = true, bool autoplay = true, GameObject target = null, bool white = false ) {
		// Movies started this way always pass false for the rockchip flag, while a plain load
		// defaults to true.
		bool support_rockchip = false;
		Debug.Log("EasyMovieTextureManager:" + path);
		GameObject new_screen = load( path, loop, autoplay, false, target, white, support_rockchip );
		// Renderer.material yields this renderer's own material instance, the one load tinted.
		return new_screen.GetComponent<Renderer>().material;
	}
    
    /// <summary>
    /// Without a target a sphere is made for the screen. The screen and its player are recorded
    /// under path. Each call adds another MediaPlayerCtrl, so loading twice onto one object leaves
    /// two players.
    /// </summary>
    public GameObject load( string path, bool loop = true, bool autoplay = true, bool reuse = true, GameObject target = null, bool white = false, bool support_rockchip = true ) {

		GameObject new_screen = target != null ? target : GameObject.CreatePrimitive(PrimitiveType.Sphere); {
			// Every load fetches the same material asset, so setting its mainTexture below changes
			// the shared asset too.
			Material default_material = Resources.Load("Materials/UnlitTextureMaterial") as Material;
			Texture2D default_texture;
			if(white){
				default_texture = Resources.Load("Textures/White") as Texture2D;
			}else{
				default_texture = Resources.Load("Textures/Black") as Texture2D;
			}
				Debug.Log("Texture:" + default_texture);
			default_material.mainTexture = default_texture;
			// Reading material after the assignment gives the renderer its own instance. The
			// texture and colour set next apply only to this screen.
			new_screen.GetComponent<Renderer>().material = default_material;
			new_screen.GetComponent<Renderer>().material.mainTexture = default_texture;
			if(white){
				new_screen.GetComponent<Renderer>().material.color = Color.white;
			}else{
				new_screen.GetComponent<Renderer>().material.color = Color.black;
			}
		}

		MediaPlayerCtrl media_player = new_screen.AddComponent<MediaPlayerCtrl>();
		media_player.m_strFileName = path;
        // The player receives the whole GameObject, not a Material.
        media_player.m_TargetMaterial = new_screen;
		media_player.m_bSupportRockchip = support_rockchip;
		media_player.m_bLoop = loop;
		media_player.m_bAutoPlay = autoplay;
		// Loading the same path again replaces both entries. The earlier screen is then out of
		// reach of stop, standby and on_destroy.
		loaded_movies[path] = new_screen;
		loaded_movie_players[path] = media_player;

        return new_screen;
    }

    /// <summary>
    /// Returns null for a path that was never loaded.
    /// </summary>
    public Material get_material(string path) {
        if (loaded_movies.ContainsKey(path)) {
            return loaded_movies[path].GetComponent<Renderer>().material;
        } else {
            return null;
        }
    }

	/// <summary>
	/// Returns true when nothing is loaded. Otherwise one player in NOT_READY or ERROR makes it
	/// false.
	/// </summary>
	public bool is_ready() {
		foreach (MediaPlayerCtrl mc in loaded_movie_players.Values) {
			if (mc.m_CurrentState == MediaPlayerCtrl.MEDIAPLAYER_STATE.NOT_READY ||
				mc.m_CurrentState == MediaPlayerCtrl.MEDIAPLAYER_STATE.ERROR) {
				return false;
			}
		}
		return true;
	}

    /// <summary>
    /// Stops every player first, then deactivates every screen. play reactivates a screen.
    /// </summary>
    public void standby() {
        stop();
        foreach (GameObject game_object in loaded_movies.Values) {
            game_object.SetActive(false);
        }
    }

    /// <summary>
    /// loop defaults to false here, unlike load. With replay, the movie seeks to 0 before Play.
    /// </summary>
    public void play(string path, bool loop = false, bool replay = true) {
        if (loaded_movies.ContainsKey(path)) {
            loaded_movies[path].SetActive(true);
            // Takes the first MediaPlayerCtrl on the object rather than the one in
            // loaded_movie_players.
            MediaPlayerCtrl media_player_ctrl = loaded_movies[path].GetComponent<MediaPlayerCtrl>();
			media_player_ctrl.m_bLoop = loop;
            if (replay) {
                media_player_ctrl.SeekTo(0);
            }
            media_player_ctrl.Play();
        }
    }

    public void stop(string path) {
        if (loaded_movies.ContainsKey(path)) {
            MediaPlayerCtrl media_player_ctrl = loaded_movies[path].GetComponent<MediaPlayerCtrl>();
            media_player_ctrl.SeekTo(0);
            media_player_ctrl.Play();
            media_player_ctrl.Stop();
            // The screen is deactivated only after its player has been rewound and stopped.
            loaded_movies[path].SetActive(false);
        }
    }
    /// <summary>
    /// Unlike stop(path) and standby, this leaves the screens active.
    /// </summary>
    public void stop() {
        foreach (MediaPlayerCtrl media_player_ctrl in loaded_movie_players.Values) {
            media_player_ctrl.SeekTo(0);
            media_player_ctrl.Play();
            media_player_ctrl.Stop();
        }
    }
    /// <summary>
    /// An unknown path gives false, the same as a movie that has not ended.
    /// </summary>
    public bool is_end(string path) {
        if (loaded_movies.ContainsKey(path)) {
            MediaPlayerCtrl media_player_ctrl = loaded_movies[path].GetComponent<MediaPlayerCtrl>();
            if (media_player_ctrl.m_CurrentState == MediaPlayerCtrl.MEDIAPLAYER_STATE.END) {
                return true;
            }
        }
        return false;
    }
    public void on_gui() {
        foreach (KeyValuePair<string, GameObject> item in loaded_movies) {
            MediaPlayerCtrl media_player_ctrl = item.Value.GetComponent<MediaPlayerCtrl>();
            // One box per movie, in the form "path : activeInHierarchy -> state".
            GUILayout.Box(item.Key + " : " + item.Value.activeInHierarchy.ToString() + " -> " + media_player_ctrl.m_CurrentState.ToString() + " ");
        }
    }
    public void on_destroy() {
        foreach (GameObject game_object in loaded_movies.Values) {
            // Each screen is reactivated just before it is destroyed at once. The maps are cleared
            // afterwards, so a later is_ready sees none and returns true.
            game_object.SetActive(true);
            GameObject.DestroyImmediate(game_object);
        }
        loaded_movies.Clear();
        loaded_movie_players.Clear();
    }
    // インスタンスにアクセスする際のアクセッサのみ用意し、
    // 初期化や、コンストラクタは存在してはいけない、唯一の存在になる事を保証する
    public static EasyMovieTextureManager get_instance() {
        // Created on first access. There is no locking.
        if (instance == null) {
            instance = new EasyMovieTextureManager();
        }
        return instance;
    }
}
