using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The cached copy of one URL: persistentDataPath/cache/&lt;md5 of the URL&gt;&lt;extension&gt;. It is
/// fetched once with WWW in a coroutine; everyone waiting for it is called back in that frame.
/// </summary>
public class CacheFile {
  public string url;
  public string path;

  private WWW www;
  private List<Action<bool>> on_done_actions = new List<Action<bool>>();
  private List<Action<float>> on_progress_actions = new List<Action<float>>();
  private AudioClip clip;

  public CacheFile (string url) {
    this.url = url;
    byte[] hash = MD5.Create ().ComputeHash (Encoding.UTF8.GetBytes (url));
    string name = BitConverter.ToString (hash).Replace ("-", string.Empty).ToLower ();
    path = Path.Combine (Application.persistentDataPath, "cache", name + Path.GetExtension (url.Split ('?') [0]));
  }

  public bool is_ready () {
    return File.Exists (path);
  }

  public string local_url () {
    return "file://" + path;
  }

  public Texture2D load_texture () {
    Texture2D texture = new Texture2D (2, 2);
    texture.name = Path.GetFileName (url.Split ('?') [0]);
    if (!texture.LoadImage (File.ReadAllBytes (path))) {
      Debug.LogError ("CacheFile: not an image " + url);
      return null;
    }
    return texture;
  }

  /// <summary>
  /// One clip per file, so assigning it again does not restart the sound.
  /// </summary>
  public AudioClip load_audio_clip () {
    if (clip == null) {
      clip = new AudioClip (path);
    }
    return clip;
  }

  /// <summary>
  /// on_done(true) once the copy is on disk (at once when it already is), on_done(false) when the
  /// fetch fails; on_progress gets 0..1 each frame meanwhile.
  /// </summary>
  public void load (Action<bool> on_done, Action<float> on_progress) {
    if (is_ready ()) {
      on_done (true);
      return;
    }
    on_done_actions.Add (on_done);
    if (on_progress != null) {
      on_progress_actions.Add (on_progress);
    }
    if (www == null) {
      Debug.Log ("CacheFile: fetch " + url);
      www = new WWW (url);
      CacheFileManager.get_instance ().run (fetch (www));
    }
  }

  /// <summary>
  /// Drops the fetch in flight and everyone waiting for it; nobody is called back.
  /// </summary>
  public void cancel () {
    www = null;
    on_done_actions.Clear ();
    on_progress_actions.Clear ();
  }

  private IEnumerator fetch (WWW request) {
    // The first wait keeps callbacks out of the caller's own frame step.
    yield return null;
    while (!request.isDone) {
      if (www != request) {
        yield break;
      }
      foreach (Action<float> action in on_progress_actions.ToArray ()) {
        action (request.progress);
      }
      yield return null;
    }
    if (www != request) {
      yield break;
    }
    bool ok = string.IsNullOrEmpty (request.error);
    if (ok) {
      Directory.CreateDirectory (Path.GetDirectoryName (path));
      File.WriteAllBytes (path, request.bytes);
      foreach (Action<float> action in on_progress_actions.ToArray ()) {
        action (1f);
      }
      Debug.Log ("CacheFile: cached " + url + " -> " + path);
    } else {
      Debug.LogError ("CacheFile: " + url + " " + request.error);
    }
    Action<bool>[] actions = on_done_actions.ToArray ();
    cancel ();
    foreach (Action<bool> action in actions) {
      action (ok);
    }
  }
}
