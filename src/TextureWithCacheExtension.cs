using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/// <summary>
/// Puts streamed files on their targets through the cache: each URL is fetched once, then read from
/// the device. The first of the URLs that can be fetched is used.
/// </summary>
public static class TextureWithCacheExtension {

  /// <summary>
  /// type "image" puts the texture on the target's renderer; "video" plays the cached file on the
  /// target. callback runs after either, not when nothing could be fetched.
  /// </summary>
  public static void load_from_urls_with_cache (this GameObject target, string type, List<string> urls, Action<GameObject> callback) {
    load (urls, 0, (cache_file) => {
      if (cache_file == null || target == null) {
        return;
      }
      if (type == "video") {
        AVProVideoManager.get_instance ().load_and_play (cache_file.path, true, true, target, false);
      } else {
        Texture2D texture = cache_file.load_texture ();
        if (texture == null) {
          return;
        }
        target.GetComponent<Renderer> ().material.mainTexture = texture;
      }
      if (callback != null) {
        callback (target);
      }
    });
  }

  public static void load_from_urls_with_cache (this RawImage target, List<string> urls, Action<RawImage> callback) {
    load (urls, 0, (cache_file) => {
      if (cache_file == null || target == null) {
        return;
      }
      Texture2D texture = cache_file.load_texture ();
      if (texture == null) {
        return;
      }
      target.texture = texture;
      if (callback != null) {
        callback (target);
      }
    });
  }

  /// <summary>
  /// callback gets the clip of the cached file, or null when nothing could be fetched.
  /// </summary>
  public static void load_from_urls_with_cache (this AudioSource target, List<string> urls, Action<AudioSource, AudioClip> callback) {
    load (urls, 0, (cache_file) => {
      if (target == null) {
        return;
      }
      callback (target, cache_file != null ? cache_file.load_audio_clip () : null);
    });
  }

  private static void load (List<string> urls, int index, Action<CacheFile> on_loaded) {
    if (index >= urls.Count) {
      on_loaded (null);
      return;
    }
    CacheFile cache_file = CacheFileManager.get_instance ().get_cache_file (urls [index]);
    cache_file.load ((ok) => {
      if (ok) {
        on_loaded (cache_file);
      } else {
        load (urls, index + 1, on_loaded);
      }
    }, null);
  }
}
