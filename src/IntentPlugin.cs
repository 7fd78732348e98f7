/*
 * A lazily created singleton over an Android Java plugin class whose static methods handle the
 * shared path, volume, thumbnails, image upload and the gallery. For async thumbnails, a receiver
 * object is registered under save_path. on_post_execute_thumbnail later hands that path to the
 * receiver and drops it from the map. A thumbnail already on disk is handed over at once.
 */
using System;
using System.IO;
using System.Collections.Generic;

using UnityEngine;

public class IntentPlugin {

	private AndroidJavaClass intent_plugin_class;
	/// <summary>
	/// Keyed by save_path. There is at most one pending receiver per path.
	/// </summary>
	private Dictionary<string,IntentPluginAsyncReceiver> async_receivers = new Dictionary<string, IntentPluginAsyncReceiver>();
    private IntentPlugin() {
		intent_plugin_class = new AndroidJavaClass("com.elravex.intentplugin.IntentPlugin");
	}
	// MonoBehaviourがあるのでシングルトン
	protected static IntentPlugin instance = null;
    // 初期化。インスタンス化する際に、裏で処理が隠蔽される様にする。

	public string get_path(){
		return intent_plugin_class.CallStatic<string>("get_path");
	}
	public void set_path( string path ){
		intent_plugin_class.CallStatic("set_path",path);
	}
	public void volume_raise(){
		intent_plugin_class.CallStatic("volume_raise");
	}
	public void volume_lower(){
		intent_plugin_class.CallStatic("volume_lower");
	}

	public void create_and_save_thumbnail( string video_path , string save_path , bool require_micro = false ,bool async = false, GameObject target = null, Action<GameObject,Texture2D> action = null ){
		if(async){
			GameObject obj = new GameObject("async_receiver");
			IntentPluginAsyncReceiver receiver = obj.AddComponent<IntentPluginAsyncReceiver>();
			receiver.target = target;
			receiver.action = action;
			// A second async request for the same save_path replaces the map entry. The earlier
			// receiver object is never called and never destroyed.
			async_receivers[save_path] = receiver;
		}
		// When the file exists, Java is not called. In sync mode nothing is registered, so the
		// call then does nothing.
		if(File.Exists(save_path)){
			on_post_execute_thumbnail(save_path);
			return;
		}else{
			// The async flag is forwarded to the Java side.
			intent_plugin_class.CallStatic("create_and_save_thumbnail",video_path, save_path,require_micro,async );
		}
	}
	public void upload_image( string url, string image_path, string tags = "", string type = "private") {
		intent_plugin_class.CallStatic("upload_image" ,url , image_path, tags, type);
	}
	public void open_gallery() {
		intent_plugin_class.CallStatic("open_gallery"); 
	}

	/// <summary>
	/// Paths with no registered receiver are ignored. An entry leaves the map at delivery.
	/// </summary>
	public void on_post_execute_thumbnail( string save_path ){
		if(async_receivers.ContainsKey(save_path) ){
			async_receivers[save_path].on_post_execute( save_path); 
			async_receivers.Remove(save_path);
		}
	}
	
    // インスタンスにアクセスする際のアクセッサのみ用意し、
    // 初期化や、コンストラクタは存在してはいけない、唯一の存在になる事を保証する
    public static IntentPlugin get_instance() {
        if (instance == null) {
            instance = new IntentPlugin();
        }
        return instance;
    }
}
