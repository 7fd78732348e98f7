using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The streaming link of the lobby (media_stream, files on the server stand-in) through the
/// StickDialog and StickDownload prompts, the cache behind them, and the merged requests.
/// </summary>
public class DownloadTests
{
	const string png = "/files/5e7a1c0d9b2f4386.png", wav = "/files/a0c3e5f7b9d1e204.wav", mp4 = "/files/d4b6f8a0c2e41357.mp4";

	// elsator_home with the files' URLs on the test server and gaze fills shortened; then the tour.
	static Run tour (bool start = true)
	{
		Server.start ();
		Run run = new Run ("elsator_home");
		foreach (ElsatorFile f in DataManager.get_instance ().files) {
			f.contents_path = f.contents_path.Replace ("http://127.0.0.1:8090", Server.url);
			f.preview_path = f.preview_path.Replace ("http://127.0.0.1:8090", Server.url);
		}
		ElsatorBranding.get (105).text = "0.1";
		if (start) {
			run.cmd ("press on_start_vr", "frames 15");
			fast ();
		}
		return run;
	}

	// The prompts' gaze buttons start when shown: they take the shorter fill then.
	static void fast ()
	{
		foreach (GameObject o in Engine.objects ().Where (o => o != null)) {
			foreach (FocusButtonBehaviour b in o.GetComponents<FocusButtonBehaviour> ()) {
				b.speed = 0.1f;
			}
		}
	}

	static GameObject find (string name)
	{
		return Engine.objects ().FirstOrDefault (o => o != null && o.name == name);
	}

	static GameObject link (string label)
	{
		return Engine.objects ().First (o => o != null && o.name == "FocusButtonElsatorLink(Clone)" && o.GetComponent<HotspotHolder> ().label.text == label);
	}

	// the head turned to a button of the size dialog
	static void gaze (string button)
	{
		Camera.main.transform.LookAt (find ("StickDialog(Clone)").transform.Find (button).position);
	}

	static bool cached (string path)
	{
		return CacheFileManager.get_instance ().is_ready (new List<string> { Server.url + path });
	}

	[Fact]
	public void the_streaming_link_asks_again_after_no_then_downloads_and_opens_its_media_from_the_cache ()
	{
		using (Run run = tour ()) {
			// shown from the timeline's start, the link still hides while its dialog is open
			DataManager.get_instance ().links.First (l => l.label == "Stream").use_show_start = true;
			// No gives back a link that can be gazed at again, and a dialog whose No works again
			for (int i = 0; i < 2; i++) {
				run.cmd ("look 37.5 35", "wait 0.4");
				Assert.True (find ("StickDialog(Clone)").activeSelf);
				Assert.False (link ("Stream").activeSelf);
				gaze ("ButtonNo");
				run.cmd ("wait 0.4");
				Assert.False (find ("StickDialog(Clone)").activeSelf);
				Assert.True (link ("Stream").activeSelf);
			}
			Assert.Equal ("media_lobby", ElsatorMedia.active_media._id);
			Assert.False (CacheFileManager.get_instance ().allow_career_network);
			Assert.False (Directory.Exists (Path.Combine (run.data, "cache")));

			run.cmd ("look 37.5 35", "wait 0.4");
			GameObject dialog = find ("StickDialog(Clone)");
			Assert.True (dialog.activeSelf);
			Assert.Equal ("This needs 4.0 MB. Download?", dialog.transform.Find ("Text").GetComponent<Text> ().text);

			Text progress = find ("StickDownload(Clone)").transform.Find ("Text").GetComponent<Text> ();
			gaze ("ButtonYes");
			run.until (() => ElsatorMedia.active_media._id != "media_lobby");
			Assert.Equal ("2 / 2 (100 %)", progress.text);
			Assert.True (CacheFileManager.get_instance ().allow_career_network);
			run.cmd ("frames 5");
			Assert.Equal ("media_stream", ElsatorMedia.active_media._id);
			Assert.True (cached (png) && cached (wav));
			Assert.Equal ("5e7a1c0d9b2f4386.png", find ("sphere(Clone)").GetComponent<Renderer> ().material.mainTexture.name);
			string clip = find ("audio").GetComponent<AudioSource> ().clip.name;
			Assert.Equal (CacheFileManager.get_instance ().get_cache_file (Server.url + wav).path, clip);

			// carrier downloads are allowed now: the next streaming link goes straight to the download
			fast ();
			run.cmd ("look 50 50");
			run.until (() => ElsatorMedia.active_media._id == "media_stream_video");
			run.cmd ("frames 5");
			var player = find ("sphere(Clone)").GetComponent<RenderHeads.Media.AVProVideo.MediaPlayer> ();
			Assert.Equal (CacheFileManager.get_instance ().get_cache_file (Server.url + mp4).path, player.resolved_path);
			Assert.True (player.is_playing);
		}
	}

	[Fact]
	public void no_in_the_download_prompt_cancels_the_queued_downloads ()
	{
		using (Run run = tour ()) {
			run.cmd ("look 37.5 35", "wait 0.4", "look 0 50");
			// both presses raised as completed gazes do, in one frame: the fetches are still queued
			GameObject yes = find ("StickDialog(Clone)").transform.Find ("ButtonYes").gameObject;
			yes.GetComponent<FocusButtonBehaviour> ().on_pressed_action (yes);
			GameObject no = GameObject.Find ("StickDownload(Clone)").transform.Find ("ButtonNo").gameObject;
			no.GetComponent<FocusButtonBehaviour> ().on_pressed_action (no);
			run.cmd ("wait 1");
			Assert.False (no.transform.parent.gameObject.activeSelf);
			Assert.True (link ("Stream").activeSelf);
			Assert.Equal ("media_lobby", ElsatorMedia.active_media._id);
			Assert.False (cached (png) || cached (wav));
		}
	}

	[Fact]
	public void a_first_media_that_streams_merges_its_files_into_the_active_request ()
	{
		using (Run run = tour (false)) {
			DataManager data = DataManager.get_instance ();
			ElsatorMedia lobby = data.medias.First (m => m._id == "media_lobby");
			lobby.file.streaming = lobby.music.streaming = true;
			run.cmd ("press on_start_vr", "frames 2");
			Assert.Equal ("elsator_next_dialog", Application.loadedLevelName);
			CacheFileRequest request = CacheFileRequest.active_request;
			Assert.Equal (new [] { lobby.file.preview_path, lobby.music.contents_path }, request.urls);
			Assert.Equal (lobby.file.size + lobby.music.size, request.total);

			// folders and brandings: folder_main's file, once
			Assert.Equal (new [] { lobby.file.contents_path }, data.download_required ().urls);

			CacheFileManager.get_instance ().accept_career_network ();
			run.cmd ("scene elsator_home", "press on_start_vr", "frames 2");
			Assert.Equal ("elsator_next_download", Application.loadedLevelName);
		}
	}
}
