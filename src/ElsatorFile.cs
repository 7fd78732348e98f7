/*
 * Describes one media file record and loads its content into Unity targets, either from data
 * bundled with the app or through a URL cache. The streaming flag picks the path. When it is
 * false, images and audio come from Resources under a hash-based path, and videos play by hash
 * plus extension, possibly from an external storage root. When it is true, preview or contents
 * URLs go through TextureWithCacheExtension. ensure_existence can turn streaming on when no
 * bundled copy exists, which changes every later assignment. Spatial audio uses one engine object
 * shared by all files, plus a per-file decoder whose playback can be held until
 * play_spatial_audio_ready.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Collections.Generic;

public class ElsatorFile {
  /// <summary>
  /// Chooses between bundled loading (false) and URL cache loading (true) in every assign, play and
  /// is_ready method.
  /// </summary>
  public bool streaming;

  // Audio State Members
  private GameObject spatial_audio_object;
  private TBE.TBSpatDecoder decoder;

  public string _id = string.Empty;
  public string hash = string.Empty;
  public string name = string.Empty;
  public string safe_name = string.Empty;
  public string contents_path = string.Empty;
  public string thumbnail_path = string.Empty;
  public string preview_path = string.Empty;
  public string element = string.Empty;
  public string extension = string.Empty;
  /// <summary>
  /// Stays -1 until set, and is passed on as the total of the CacheFileRequest built by is_ready.
  /// </summary>
  public int size = -1;
  public string file_type = string.Empty;
  public int last_modified = -1;
  public string parent = string.Empty;
  public string rendition_id = string.Empty;

  public ElsatorFile () {}

  /// <summary>
  /// Static, so the first file to call init_tb_audio_engine_object creates it for every file, and
  /// it survives scene loads.
  /// </summary>
  public static GameObject tb_audio_engine_object = null;

  /// <summary>
  /// Prefixes the hash so equal names stay distinct, e.g. hash "ab12" with an empty safe_name and
  /// name "x.png" gives "ab12_x.png".
  /// </summary>
  public string get_safe_name () {
    string return_value = hash + "_";
    if( safe_name != null && safe_name != String.Empty ){
      return_value += safe_name;
    }else{
      return_value += name;
    }
    return return_value;
  }
  public string get_safe_basename() {
    if (extension != null && extension != String.Empty) {
      // Replace drops every occurrence of the extension, not only a trailing one, e.g.
      // "ab12_x.png" with ".png" becomes "ab12_x".
      return get_safe_name ().Replace (extension, String.Empty);
    } else {
      return get_safe_name();
    }
  }
  /// <summary>
  /// Hash plus extension, e.g. "ab12.mp4", is the file name looked up for bundled videos, external
  /// storage and spatial audio assets.
  /// </summary>
  public string get_short_name () {
    return hash + extension;
  }
  public string get_short_name_without_extension () {
    return hash;
  }
  
  /// <summary>
  /// Bundled images go straight onto the renderer's material and the callback runs at once;
  /// streaming images go to the cache loader, which receives the callback.
  /// </summary>
  public void assign_image( GameObject target, bool require_original=false, Action<GameObject> callback=null ){
    if (!streaming) {
      Renderer renderer = target.GetComponent<Renderer> ();
      renderer.material.mainTexture = resource_load_as_texture_2d ();
      if(callback != null){
        callback (target);
      }
      return;
    }
    TextureWithCacheExtension.load_from_urls_with_cache( target, "image", get_urls (require_original), callback );
  }
  /// <summary>
  /// Always loads from Resources whatever streaming says, and require_original has no effect here.
  /// </summary>
  public void assign_image_offline(RawImage target, bool require_original=false, Action<RawImage> callback=null ){
    target.texture = resource_load_as_texture_2d ();
    if(callback != null){
      callback (target);
    }
  }
  public void assign_image( RawImage target, bool require_original=false, Action<RawImage> callback=null ){
    if (!streaming) {
      target.texture = resource_load_as_texture_2d ();
      if(callback != null){
        callback (target);
      }
      return;
    }
    TextureWithCacheExtension.load_from_urls_with_cache( target, get_urls (require_original), callback );
  }

  public string get_external_storage_path() {
    file_io_unity fio_unity = file_io_unity.get_instance ();
    var external_storage_path = fio_unity.get_external_storage_path ();
    var default_root_path = Path.Combine (external_storage_path, Core.get_instance().app_id);
    var config_file_path = Path.Combine (default_root_path, "config.txt");
    String final_media_root_path = default_root_path;

    Debug.Log ("ElsaTor default_root_path: " + default_root_path);

    var specified_root_path = ElsatorBranding.get_text (153, false);
    if (specified_root_path != String.Empty) {
      final_media_root_path = specified_root_path;
      Debug.Log ("ElsaTor specified_root_path: " + final_media_root_path);
    }

    Debug.Log ("ElsaTor config_file_path: " + config_file_path);
    // config.txt is only looked for in the default root, even when branding named another root.
    if (Directory.Exists (default_root_path) && File.Exists (config_file_path)) {
      Debug.Log ("ElsaTor config_file exists.");
      var config_media_root_path = File.ReadAllText (config_file_path);
      // Line feeds and carriage returns are stripped; a trailing space stays in the path.
      config_media_root_path = config_media_root_path.Replace ("\r", String.Empty).Replace ("\n", String.Empty);
      if (config_media_root_path != String.Empty) {
        final_media_root_path = config_media_root_path;
        Debug.Log ("ElsaTor config_media_root_path: " + final_media_root_path);
      }
    }
    Debug.Log ("ElsaTor final_media_root_path:" + final_media_root_path);

    var external_access_path = "file://" + Path.Combine (final_media_root_path, get_short_name ());

    return external_access_path;

  }

  /// <summary>
  /// The callback runs right after load_and_play is called for bundled videos. Streaming videos
  /// always request the original contents URL.
  /// </summary>
  public void assign_video (GameObject target, Action<GameObject> callback=null, bool loop=true, bool autoplay=true, bool white=false) {
    if (!streaming) {
      var streaming_path = get_short_name();

      Debug.Log ("has_external_storage: " + Core.get_instance().has_external_storage());
      if(Core.get_instance().has_external_storage()){
        streaming_path = get_external_storage_path();
      }
      AVProVideoManager.get_instance ().load_and_play ( streaming_path , loop, autoplay, target, white);
      if(callback != null){
        callback (target);
      }
      return;
    }
    var urls = get_urls (true);
    TextureWithCacheExtension.load_from_urls_with_cache( target, "video", urls, (g) => {
      if(callback != null){
        callback (g);
      }
    });
  }
  /// <summary>
  /// Bundled clips are applied synchronously; streaming clips reach the same callback when the
  /// cache loader finishes.
  /// </summary>
  public void assign_audio( AudioSource target ){
    Debug.Log ("assign_audio");
    if (!streaming) {
      var clip = resource_load_as_audio_clip ();
      assign_audio_callback (target, clip);
      return;
    }
    Debug.Log ("assign_audio streaming");
    TextureWithCacheExtension.load_from_urls_with_cache( target, get_urls (true), assign_audio_callback );
  }
  /// <summary>
  /// Only bundled audio is played, at the world origin; a streaming file plays nothing here.
  /// </summary>
  public void play_audio () {
    Debug.Log ("play_audio");
    if (!streaming) {
      var clip = resource_load_as_audio_clip ();
      AudioSource.PlayClipAtPoint (clip, Vector3.zero);
      return;
    }
  }

  /// <summary>
  /// A null clip stops the source. The same clip is left as it is. A new clip is set and started
  /// only when the source is not already playing.
  /// </summary>
  private void assign_audio_callback( AudioSource target, AudioClip clip ){
    if (clip == null) {
      target.Stop ();
      return;
    }
    if (target.clip != clip) {
      target.clip = clip;
      if (!target.isPlaying) {
        target.Play ();
      }
    }
  }

  /// <summary>
  /// Instantiates the TBAudioEngine prefab once and keeps it through scene loads.
  /// </summary>
  public void init_tb_audio_engine_object() {
    if (tb_audio_engine_object == null) {
      GameObject bridge = Resources.Load ("Prefabs/TBAudioEngine") as GameObject;
      tb_audio_engine_object = GameObject.Instantiate (bridge);
      UnityEngine.Object.DontDestroyOnLoad (tb_audio_engine_object);
    }
  }

  public void play_spatial_audio_ready() {
    if (decoder != null) {
      decoder.play ();
    }
  }

  /// <summary>
  /// Drives the decoder's external clock so spatial audio follows another timeline given in
  /// milliseconds.
  /// </summary>
  public void sync_spatial_audio( float time_in_ms /* Audio Extract Time in Millisecond */ ) {
    Debug.Log( "sync_spatial_audio: " + time_in_ms );
    if (decoder != null) {
      decoder.setExternalClockInMs (time_in_ms);
    }
  }

  /// <summary>
  /// With wait true the decoder loads on Start but does not play until play_spatial_audio_ready
  /// calls play.
  /// </summary>
  public GameObject assign_spatial_audio ( bool wait=false ) {
    init_tb_audio_engine_object ();
    if (!streaming) {
      var streaming_asset = get_short_name();

      Debug.Log ("assign_spatial_audio" + streaming_asset);

      // Each bundled call makes a new object and overwrites the field, so destroy_spatial_audio
      // removes only the latest one.
      spatial_audio_object = new GameObject ("spatial_audio");
      decoder = spatial_audio_object.AddComponent<TBE.TBSpatDecoder> ();
      decoder.streamingAsset = streaming_asset;
      decoder.loadTriggerType = TBE.TriggerType.Start;
      if (!wait) {
        decoder.playTriggerType = TBE.TriggerType.Start;
      } else {
        decoder.playTriggerType = TBE.TriggerType.None;
      }
      return spatial_audio_object;
    }
    Debug.Log ("assign_spatial_audio streaming");

    // When streaming, no decoder is made; this returns whatever object the field already holds,
    // possibly null.
    return spatial_audio_object;
  }

  public void destroy_spatial_audio () {
    Debug.Log ("destroy_spatial_audio");
    if (spatial_audio_object != null) {
      GameObject.Destroy (spatial_audio_object);
    }
  }

  public Texture2D resource_load_as_texture_2d(){
    Debug.Log ("resource_path : " + resource_path ());
    return Resources.Load (resource_path()) as Texture2D;
  }
  public AudioClip resource_load_as_audio_clip () {
    return Resources.Load (resource_path()) as AudioClip;
  }
  /// <summary>
  /// The list always holds one URL: the CDN-mapped preview path, or the contents path when
  /// require_original is true.
  /// </summary>
  public List<String> get_urls( bool require_original ){
    var urls = new List<String> ( new string[]{ to_cdn( to_cdn( preview_path )) } );
    if (require_original) {
      urls.Clear ();
      urls.Add ( to_cdn( contents_path ) );
    }
    return urls;
  }
  /// <summary>
  /// Resources path shared by image and audio loading and by the existence check in
  /// ensure_existence.
  /// </summary>
  public string resource_path () {
    return "files/nofilter/" + hash;
  }
  /// <summary>
  /// Always looks up the contents URL, whatever require_original is.
  /// </summary>
  public string local_url (bool require_original=true) {
    var cache_url = Core.get_instance ().cache_file_manager.get_cache_file( get_urls(true)[0] );
    return cache_url.local_url ();
  }
  /// <summary>
  /// Rewrites the known storage media prefixes to their CDN hosts; any other path is returned
  /// unchanged.
  /// </summary>
  private string to_cdn(string path){

    path = path.Replace ("https://dev-storage.example/media", "http://dev-cdn.example");
    path = path.Replace ("https://storage.example/media", "http://cdn.example");

    return path;
  }

  /// <summary>
  /// Only streaming files are checked. They list their URLs, are marked required when the cache
  /// manager is not ready for them, and report size as the total.
  /// </summary>
  public CacheFileRequest is_ready(bool require_original=true ){
    CacheFileRequest cfr = new CacheFileRequest ();
    if (streaming) {
      cfr.urls = get_urls (require_original);
      cfr.required = !Core.get_instance().cache_file_manager.is_ready( get_urls (require_original) );
      cfr.total = size;
    }
    Debug.Log ("ElsatorFile: " + cfr.required + " " + streaming );
    if (cfr.required == true) {
      Debug.Log (name);
    }
    return cfr;
  }
  /// <summary>
  /// Switches a local file to streaming when it is not bundled: videos are checked in streaming
  /// assets by the short name they are played by, everything else in Resources by hash.
  /// </summary>
  public void ensure_existence(){
    // Only written to the log; the decision that matters is the streaming flag.
    bool can_be_local = true;
    if (!streaming) {
      if (element == "video") {
        String app_local_video_path = Path.Combine (Core.get_instance ().streaming_assets_path, get_short_name());
        if (File.Exists(app_local_video_path) == false) {
          streaming = true;
          can_be_local = false;
        }
      } else {
        UnityEngine.Object obj = Resources.Load(resource_path());
        if(obj == null){
          can_be_local = false;
          streaming = true;
        }
      }
    }else{
      can_be_local = false;
    }
    Debug.Log (can_be_local + " -Ensure-" + get_safe_name ());
  }
}
