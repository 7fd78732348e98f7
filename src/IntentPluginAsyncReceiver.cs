using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System;

public class IntentPluginAsyncReceiver : MonoBehaviour {
	public GameObject target;
	public Action<GameObject,Texture2D> action;
	static Dictionary<string,Texture2D> cache = new Dictionary<string, Texture2D>();
	public void on_post_execute( string saved_path ){
		string url = "file://"+saved_path;
		if(cache.ContainsKey(url) ){
			if( action != null ){
				action( target , cache[url] );
			}
			GameObject.Destroy(this.gameObject );
		}else{
			// The coroutine is started by name, so renaming load_texture breaks this call.
			StartCoroutine("load_texture",url);
		}
	}
	private IEnumerator load_texture( string url ) {
		WWW www = new WWW(url);
		yield return www;
		// On an error, or with no action, nothing is cached and action is not called. The object
		// is still destroyed.
		if( action != null && www.error == null ){
			cache[url] = www.texture ;
			action( target , www.texture );
		}
		GameObject.Destroy(this.gameObject );
	}
}
