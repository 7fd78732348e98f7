using UnityEngine;
using RenderHeads.Media.AVProVideo;
using System.IO;

/// <summary>
/// The AVPro counterpart of EasyMovieTextureManager.load: the target starts black (or white) and
/// gets a MediaPlayer that opens the path. A bare name is looked up in StreamingAssets.
/// </summary>
public class AVProVideoManager {

  private static AVProVideoManager instance = null;

  private AVProVideoManager () {
  }

  public static AVProVideoManager get_instance () {
    if (instance == null) {
      instance = new AVProVideoManager ();
    }
    return instance;
  }

  public void load_and_play (string path, bool loop, bool autoplay, GameObject target, bool white) {
    Debug.Log ("AVProVideoManager:" + path);

    Material default_material = Resources.Load ("Materials/UnlitTextureMaterial") as Material;
    Texture2D default_texture = Resources.Load (white ? "Textures/White" : "Textures/Black") as Texture2D;
    // As in EasyMovieTextureManager this writes the loaded asset itself.
    default_material.mainTexture = default_texture;
    Renderer renderer = target.GetComponent<Renderer> ();
    if (renderer != null) {
      renderer.material = default_material;
      renderer.material.mainTexture = default_texture;
      renderer.material.color = white ? Color.white : Color.black;
    }

    MediaPlayer media_player = target.GetComponent<MediaPlayer> ();
    if (media_player == null) {
      media_player = target.AddComponent<MediaPlayer> ();
    }
    media_player.m_Loop = loop;
    media_player.m_AutoStart = autoplay;

    MediaPlayer.FileLocation location = MediaPlayer.FileLocation.AbsolutePathOrURL;
    if (!path.Contains ("://") && !Path.IsPathRooted (path)) {
      location = MediaPlayer.FileLocation.RelativeToStreamingAssetsFolder;
    }
    media_player.OpenVideoFromFile (location, path, autoplay);
  }
}
