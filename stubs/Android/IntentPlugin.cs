// Stands in for the native Java plug-in com.elravex.intentplugin.IntentPlugin: volume level, a
// path, the gallery (recorded), video thumbnails (ffmpeg, then UnitySendMessage onPostExecute)
// and image upload (multipart POST).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace com.elravex.intentplugin {

public class IntentPlugin {
	// Android's music stream runs 0..15.
	public static int volume_level = 7;
	public static string path;
	public static List<string> galleries_opened = new List<string>();

	public string get_path() {
		return path ?? Application.persistentDataPath;
	}

	public void set_path(string new_path) {
		path = new_path;
	}

	public void volume_raise() {
		volume_level = Math.Min(15, volume_level + 1);
		Debug.Log("IntentPlugin: volume " + volume_level);
	}

	public void volume_lower() {
		volume_level = Math.Max(0, volume_level - 1);
		Debug.Log("IntentPlugin: volume " + volume_level);
	}

	public void open_gallery() {
		galleries_opened.Add(get_path());
		Debug.Log("IntentPlugin: gallery opened at " + get_path());
	}

	// A frame at 1 s (0 s for a shorter video) into save_path; async answers with onPostExecute.
	public void create_and_save_thumbnail(string video_path, string save_path, bool require_micro, bool async) {
		Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(save_path)));
		foreach (string t in new[] { "1", "0" }) {
			try {
				var info = new ProcessStartInfo("ffmpeg") { RedirectStandardOutput = true, RedirectStandardError = true };
				foreach (string a in new[] { "-nostdin", "-v", "error", "-y", "-ss", t, "-i", video_path, "-frames:v", "1", save_path }) info.ArgumentList.Add(a);
				using (Process p = Process.Start(info)) {
					p.StandardError.ReadToEnd();
					p.WaitForExit();
				}
			} catch (Exception e) {
				Debug.Log("IntentPlugin: ffmpeg failed: " + e.Message);
				break;
			}
			if (File.Exists(save_path)) break;
		}
		Debug.Log("IntentPlugin: thumbnail " + video_path + " -> " + save_path + (File.Exists(save_path) ? "" : " (failed)"));
		if (async) {
			Engine.send_message("onPostExecute", "onPostExecute", save_path);
		}
	}

	public void upload_image(string url, string image_path, string tags, string type) {
		try {
			using (var client = new HttpClient(new HttpClientHandler { UseProxy = false }))
			using (var form = new MultipartFormDataContent()) {
				form.Add(new StringContent(tags), "tags");
				form.Add(new StringContent(type), "type");
				form.Add(new ByteArrayContent(File.ReadAllBytes(image_path)), "file", Path.GetFileName(image_path));
				HttpResponseMessage response = client.PostAsync(url, form).Result;
				Debug.Log("IntentPlugin: upload " + image_path + " -> " + url + ": " + (int)response.StatusCode);
			}
		} catch (Exception e) {
			Debug.Log("IntentPlugin: upload " + image_path + " failed: " + e.Message);
		}
	}
}
}
