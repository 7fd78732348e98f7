using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;

[assembly: Xunit.CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// One run of the app in this process: its own data folder (and settings when given), the engine
/// and every static of the program set back to its start, the host started on a scene. The trace
/// (Debug.Log and the host's lines) goes to log.
/// </summary>
public class Run : IDisposable
{
	static readonly TextWriter console = Console.Out;
	public StringWriter log = new StringWriter ();
	public Host host;
	public string data;

	static Run ()
	{
		// the proxy is read once a process: set it before any request
		Server.url.ToString ();
	}

	public Run (string scene, Action<JsonObject> settings = null)
	{
		data = Path.Combine (Path.GetTempPath (), "viewer_test_" + Guid.NewGuid ().ToString ("N"));
		Environment.SetEnvironmentVariable ("VIEWER_DATA", data);
		string settings_path = null;
		if (settings != null) {
			JsonObject json = JsonNode.Parse (File.ReadAllText (Path.Combine (AppContext.BaseDirectory, "Resources", "Settings.json"))).AsObject ();
			settings (json);
			Directory.CreateDirectory (data);
			settings_path = Path.Combine (data, "settings.json");
			File.WriteAllText (settings_path, json.ToJsonString ());
		}
		Environment.SetEnvironmentVariable ("VIEWER_SETTINGS", settings_path);
		Console.SetOut (log);
		Engine.reset ();
		reset_statics ();
		Application.opened_urls.Clear ();
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		// Console.Out is log behind a lock: tasks log from other threads (HttpTask continuations)
		host = new Host (Console.Out);
		if (scene != null) {
			host.start (scene);
		}
	}

	/// <summary>Runs the commands and returns what they printed.</summary>
	public string cmd (params string[] lines)
	{
		int from;
		lock (Console.Out) {
			from = log.GetStringBuilder ().Length;
		}
		foreach (string line in lines) {
			host.command (line);
		}
		lock (Console.Out) {
			return log.ToString ().Substring (from);
		}
	}

	/// <summary>Frames, 300 at most (about 5 s), until done.</summary>
	public void until (Func<bool> done)
	{
		for (int i = 0; i < 150 && !done (); i++) {
			cmd ("frames 2");
		}
	}

	/// <summary>A tiny video that ffmpeg makes from input (a second of colour by default) at path.</summary>
	public static string video (string path, string input = "-f lavfi -i color=s=64x36:d=1")
	{
		Directory.CreateDirectory (Path.GetDirectoryName (path));
		System.Diagnostics.Process.Start ("ffmpeg", "-nostdin -v error -y " + input + " -pix_fmt yuv420p " + path).WaitForExit ();
		Xunit.Assert.True (File.Exists (path), "ffmpeg made no " + path);
		return path;
	}

	public void Dispose ()
	{
		Engine.reset ();
		Console.SetOut (console);
	}

	// every static of the program as it stood before the first run (lists and dictionaries copied)
	static readonly List<(FieldInfo field, object value)> statics = snapshot ();

	static List<(FieldInfo, object)> snapshot ()
	{
		List<(FieldInfo, object)> fields = new List<(FieldInfo, object)> ();
		foreach (Type t in typeof (Core).Assembly.GetTypes ().Concat (typeof (Host).Assembly.GetTypes ())) {
			if (t.ContainsGenericParameters || (t.Namespace ?? "").StartsWith ("UnityEngine")) {
				continue;
			}
			RuntimeHelpers.RunClassConstructor (t.TypeHandle);
			foreach (FieldInfo f in t.GetFields (BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
				if (!f.IsLiteral && !f.IsInitOnly) {
					fields.Add ((f, f.GetValue (null)));
				}
			}
		}
		return fields;
	}

	static void reset_statics ()
	{
		foreach ((FieldInfo field, object value) in statics) {
			bool collection = value is IList || value is IDictionary;
			field.SetValue (null, collection ? Activator.CreateInstance (value.GetType (), value) : value);
		}
	}
}
