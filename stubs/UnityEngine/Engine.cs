// Stand-in for Unity's engine (UnityEngine) in this project: the frame loop (Engine, stand-in only),
// Debug, Application, SystemInfo and Screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

// Stand-in only: runs the scene one frame per Frame() call, as Unity's player loop does.
public static class Engine {
	public static Action<string> scene_builder;
	public static int frame_count { get; private set; }

	internal static readonly List<GameObject> live = new List<GameObject>();
	static readonly List<Object> doomed = new List<Object>();
	static readonly List<Coroutine> coroutines = new List<Coroutine>();
	static readonly Queue<(string name, string method, object arg)> messages = new Queue<(string, string, object)>();
	static List<MonoBehaviour> deferred;
	static string pending_scene;

	public static IEnumerable<GameObject> objects() => live.ToArray();

	// Queued (from any thread); delivered at the start of the next frame.
	public static void send_message(string object_name, string method, object arg) {
		lock (messages) {
			messages.Enqueue((object_name, method, arg));
		}
	}

	// Behaviours added while a runs get their Awake after it returns, so their fields can be set first.
	public static void build(Action a) {
		if (deferred != null) {
			a();
			return;
		}
		deferred = new List<MonoBehaviour>();
		try {
			a();
		} finally {
			List<MonoBehaviour> woken = deferred;
			deferred = null;
			woken.ForEach(awake);
		}
	}

	public static void Frame() {
		frame_count++;
		(string name, string method, object arg)[] batch;
		lock (messages) {
			batch = messages.ToArray();
			messages.Clear();
		}
		foreach (var m in batch) {
			GameObject.Find(m.name)?.SendMessage(m.method, m.arg);
		}
		foreach (MonoBehaviour b in behaviours().Where(b => b.awoken && !b.started)) {
			if (running(b) && !b.started) {
				b.started = true;
				if (call(b, "Start") is IEnumerator routine) {
					b.StartCoroutine(routine);
				}
			}
		}
		foreach (MonoBehaviour b in behaviours().Where(b => b.started)) {
			if (running(b)) {
				call(b, "Update");
			}
		}
		foreach (Coroutine c in coroutines.ToArray()) {
			if (!c.done && (!c.owner || !c.owner.gameObject.activeInHierarchy)) {
				c.done = true;
			} else if (!c.done && c.frame != frame_count && c.ready) {
				c.step();
			}
		}
		coroutines.RemoveAll(c => c.done);
		GUI.new_frame();
		foreach (MonoBehaviour b in behaviours().Where(b => b.started)) {
			if (running(b)) {
				call(b, "OnGUI");
			}
		}
		while (doomed.Count > 0) {
			Object o = doomed[0];
			doomed.RemoveAt(0);
			destroy_now(o);
		}
		if (pending_scene != null) {
			string name = pending_scene;
			pending_scene = null;
			foreach (GameObject go in live.Where(go => go.transform.parent == null && !go.kept).ToArray()) {
				destroy_now(go);
			}
			Application.loadedLevelName = name;
			build(() => scene_builder?.Invoke(name));
		}
	}

	// Stand-in only: destroys every object at once and forgets queued work (for tests).
	public static void reset() {
		foreach (GameObject go in live.Where(go => go.transform.parent == null).ToArray()) {
			destroy_now(go);
		}
		live.Clear();
		doomed.Clear();
		coroutines.Clear();
		lock (messages) {
			messages.Clear();
		}
		deferred = null;
		pending_scene = null;
		GUI.new_frame();
		GUI.new_frame();
	}

	internal static void load_scene(string name) => pending_scene = name;

	static MonoBehaviour[] behaviours() =>
		live.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToArray();

	static bool running(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

	internal static void wake(MonoBehaviour b) {
		if (deferred != null) {
			deferred.Add(b);
		} else {
			awake(b);
		}
	}

	static void awake(MonoBehaviour b) {
		if (b.awoken || b.destroyed || b.gameObject.template || !b.gameObject.activeInHierarchy) {
			return;
		}
		b.awoken = true;
		call(b, "Awake");
		if (b.enabled && !b.destroyed) {
			call(b, "OnEnable");
		}
	}

	// go has just become active in the hierarchy.
	internal static void activated(GameObject go) {
		foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray()) {
			if (!b.awoken) {
				wake(b);
			} else if (b.enabled) {
				call(b, "OnEnable");
			}
		}
		foreach (Transform child in go.transform.children.ToArray()) {
			if (child.gameObject.activeSelf) {
				activated(child.gameObject);
			}
		}
	}

	internal static void destroy_later(Object o) {
		if (o && !doomed.Contains(o)) {
			doomed.Add(o);
		}
	}

	// OnDestroy for woken behaviours, children with their parent; the object then equals null.
	internal static void destroy_now(Object o) {
		if (!o) {
			return;
		}
		if (o is GameObject go) {
			if (go.dying) {
				return;
			}
			go.dying = true;
			foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().Where(b => b.awoken).ToArray()) {
				call(b, "OnDestroy");
			}
			foreach (Transform child in go.transform.children.ToArray()) {
				destroy_now(child.gameObject);
			}
			go.transform.detach();
			go.components.ForEach(c => c.destroyed = true);
			live.Remove(go);
		} else if (o is Transform) {
			Debug.LogError("Destroying the transform component is not permitted.");
			return;
		} else if (o is Component c) {
			if (c is MonoBehaviour b && b.awoken) {
				call(b, "OnDestroy");
			}
			c.gameObject.components.Remove(c);
		}
		o.destroyed = true;
	}

	internal static Coroutine start_coroutine(MonoBehaviour owner, IEnumerator routine) {
		if (routine == null) {
			return null;
		}
		if (!owner.gameObject.activeInHierarchy) {
			Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
			return null;
		}
		Coroutine c = new Coroutine { owner = owner, routine = routine };
		c.step();
		if (!c.done) {
			coroutines.Add(c);
		}
		return c;
	}

	static readonly Dictionary<(Type, string), MethodInfo> messages_found = new Dictionary<(Type, string), MethodInfo>();

	// A Unity message (no argument) by name, any visibility, declared on the class or a base.
	internal static object call(MonoBehaviour b, string message) {
		if (!messages_found.TryGetValue((b.GetType(), message), out MethodInfo m)) {
			messages_found[(b.GetType(), message)] = m = find_method(b.GetType(), message, null, false);
		}
		return m == null ? null : invoke(b, m, null);
	}

	// With with_arg, prefers a one-parameter method that takes arg, else a parameterless one.
	internal static MethodInfo find_method(Type type, string name, object arg, bool with_arg) {
		MethodInfo fallback = null;
		for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (m.Name != name) {
					continue;
				}
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) {
					if (!with_arg) {
						return m;
					}
					fallback = fallback ?? m;
				} else if (ps.Length == 1 && with_arg && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) {
					return m;
				}
			}
		}
		return fallback;
	}

	// Script exceptions are logged and the frame goes on, as in Unity.
	internal static object invoke(object target, MethodInfo m, object[] args) {
		try {
			return m.Invoke(target, args);
		} catch (TargetInvocationException e) {
			Debug.LogException(e.InnerException);
			return null;
		}
	}
}

public static class Debug {
	public static void Log(object message) => Console.WriteLine(message ?? "Null");
	public static void LogError(object message) => Console.WriteLine("Error: " + message);
	public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
}

public static class Application {
	public static string loadedLevelName { get; internal set; } = "";
	/// <summary>
	/// This stub only stores the value and Frame never paces itself by it, whereas Unity uses it to
	/// limit the frame rate.
	/// </summary>
	public static int targetFrameRate { get; set; } = -1;
	/// <summary>
	/// This stub lets code set the value and otherwise keeps it fixed, unlike Unity, where it is
	/// read-only and reflects the device's current connection.
	/// </summary>
	public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
	// Stand-in: every URL OpenURL was given.
	public static List<string> opened_urls = new List<string>();

	// At the end of the frame.
	public static void LoadLevel(string name) => Engine.load_scene(name);

	/// <summary>
	/// This stub only logs the URL and records it in opened_urls, whereas Unity hands it to the
	/// system to open.
	/// </summary>
	public static void OpenURL(string url) {
		Debug.Log("OpenURL " + url);
		opened_urls.Add(url);
	}

	// $VIEWER_DATA, else <temp>/viewer_data; created on use.
	public static string persistentDataPath {
		// This stub takes the folder from VIEWER_DATA or the temp folder, whereas Unity uses a
		// fixed folder chosen by the platform and the app.
		get {
			string dir = Environment.GetEnvironmentVariable("VIEWER_DATA");
			return Directory.CreateDirectory(string.IsNullOrEmpty(dir) ? Path.Combine(Path.GetTempPath(), "viewer_data") : dir).FullName;
		}
	}

	public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
}

public static class SystemInfo {
	/// <summary>
	/// These are fixed values in this stub, unlike Unity, which reports the device's own identifier
	/// and name.
	/// </summary>
	public static string deviceUniqueIdentifier => "stand-in-device";
	public static string deviceName => "stand-in";
}

public static class Screen {
	/// <summary>
	/// This stub always reports 1920x1080, whereas Unity reports the current screen or window size.
	/// </summary>
	public static int width => 1920;
	public static int height => 1080;
}

}
