using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The download cache behind Core.cache_file_manager: one CacheFile per URL, fetched by coroutines
/// on a runner object that survives scene loads.
/// </summary>
public class CacheFileManager {
  // Carrier (mobile) network downloads need the user's yes once; then the size dialog is skipped.
  public bool allow_career_network = false;

  private Dictionary<string, CacheFile> cache_files = new Dictionary<string, CacheFile>();
  private MonoBehaviour runner;

  private static CacheFileManager instance = null;

  private CacheFileManager () {
  }

  public static CacheFileManager get_instance () {
    if (instance == null) {
      instance = new CacheFileManager ();
    }
    return instance;
  }

  public void accept_career_network () {
    Debug.Log ("CacheFileManager: carrier network accepted");
    allow_career_network = true;
  }

  public CacheFile get_cache_file (string url) {
    ensure_runner ();
    CacheFile cache_file;
    if (!cache_files.TryGetValue (url, out cache_file)) {
      cache_file = new CacheFile (url);
      cache_files [url] = cache_file;
    }
    return cache_file;
  }

  public bool is_ready (List<string> urls) {
    return urls.All (url => get_cache_file (url).is_ready ());
  }

  /// <summary>
  /// Fetches the URLs not cached yet and returns how many that is; on_completed(url) comes once
  /// per fetched URL, on_progress(url, 0..1) every frame while it loads. A failed URL never
  /// completes.
  /// </summary>
  public int start (List<string> urls, Action<string> on_completed, Action<string, float> on_progress) {
    int started = 0;
    foreach (string url in urls.Distinct ()) {
      CacheFile cache_file = get_cache_file (url);
      if (cache_file.is_ready ()) {
        continue;
      }
      started++;
      cache_file.load ((ok) => {
        if (ok && on_completed != null) {
          on_completed (url);
        }
      }, (progress) => {
        if (on_progress != null) {
          on_progress (url, progress);
        }
      });
    }
    Debug.Log ("CacheFileManager.start: " + started + " of " + urls.Count);
    return started;
  }

  public void cancel (List<string> urls) {
    foreach (string url in urls) {
      get_cache_file (url).cancel ();
    }
  }

  public void run (IEnumerator routine) {
    ensure_runner ();
    runner.StartCoroutine (routine);
  }

  /// <summary>
  /// When the runner is gone (destroyed with every object), its coroutines died with it, so the
  /// entries in flight are forgotten too.
  /// </summary>
  private void ensure_runner () {
    if (runner == null) {
      GameObject runner_object = new GameObject ("CacheFileManager");
      UnityEngine.Object.DontDestroyOnLoad (runner_object);
      runner = runner_object.AddComponent<Runner> ();
      cache_files.Clear ();
    }
  }

  private class Runner : MonoBehaviour {
  }
}
