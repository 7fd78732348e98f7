using System;
using System.Collections.Generic;

/// <summary>
/// What must be downloaded before something can be shown: the URLs not yet cached and their total
/// size in bytes. Requests of several files merge into one.
/// </summary>
public class CacheFileRequest {
  public static CacheFileRequest active_request = null;

  public List<string> urls = new List<string>();
  public int total = 0;
  public bool required = false;

  public Action next_callback;
  public Action cancel_callback;

  public CacheFileRequest () {}

  public void merge (ElsatorFile file, bool require_original) {
    merge (file.is_ready (require_original));
  }

  /// <summary>
  /// Only a request that needs downloading adds its URLs and size; one already cached adds nothing.
  /// </summary>
  public void merge (CacheFileRequest request) {
    if (request == null || !request.required) {
      return;
    }
    required = true;
    total += Math.Max (request.total, 0);
    foreach (string url in request.urls) {
      if (!urls.Contains (url)) {
        urls.Add (url);
      }
    }
  }

  public string debug_print () {
    return "CacheFileRequest required: " + required + " total: " + total + " urls: " + string.Join (", ", urls);
  }
}
