using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Form POSTs to the API (Core.api_url) with the editor's credential as HTTP Basic auth. The
/// request runs as a coroutine on a kept "ApiManager" object, so the callback runs in a frame;
/// a failed request logs and calls nothing.
/// </summary>
public class ApiManager {
	private string user = string.Empty;
	private string password = string.Empty;
	private MonoBehaviour runner;

	private static ApiManager instance = null;

	private ApiManager () {
	}

	public static ApiManager get_instance () {
		if (instance == null) {
			instance = new ApiManager ();
		}
		return instance;
	}

	public void set_credential (string user, string password) {
		this.user = user;
		this.password = password;
	}

	public void post (string path, Dictionary<string, string> parameters, Action<string> callback) {
		WWWForm form = new WWWForm ();
		foreach (KeyValuePair<string, string> parameter in parameters) {
			form.AddField (parameter.Key, parameter.Value);
		}
		Dictionary<string, string> headers = form.headers;
		headers ["Authorization"] = "Basic " + Convert.ToBase64String (Encoding.UTF8.GetBytes (user + ":" + password));

		string url = Core.get_instance ().api_url + "/" + path;
		Debug.Log ("ApiManager: POST " + url);
		if (runner == null) {
			GameObject runner_object = new GameObject ("ApiManager");
			UnityEngine.Object.DontDestroyOnLoad (runner_object);
			runner = runner_object.AddComponent<Runner> ();
		}
		runner.StartCoroutine (wait (new WWW (url, form.data, headers), callback));
	}

	private IEnumerator wait (WWW www, Action<string> callback) {
		yield return www;
		if (www.error != null) {
			Debug.Log ("ApiManager: " + www.url + " failed: " + www.error);
			yield break;
		}
		callback (www.text);
	}

	private class Runner : MonoBehaviour {
	}
}
