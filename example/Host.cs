using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part: loads scenes, runs frames and turns typed commands into the input a headset
/// user gives. Program and the tests drive it the same way.
/// </summary>
public class Host
{
	public const int frame_sleep_ms = 16;
	// Radius ElsatorBase3d.create places markers at.
	public const float marker_radius = 500f;

	public TextWriter output;
	public bool quit_requested = false;

	public Host (TextWriter output)
	{
		this.output = output;
	}

	/// <summary>Loads the scene: its load frame, then its first frame (Start ran).</summary>
	public void start (string scene)
	{
		Engine.scene_builder = SceneBuilder.build;
		load (scene);
	}

	public void load (string scene)
	{
		Application.LoadLevel (scene);
		Engine.Frame ();
		Engine.Frame ();
		say ("scene " + Application.loadedLevelName);
	}

	public void frames (int n)
	{
		for (int i = 0; i < n; i++) {
			if (i > 0) {
				Thread.Sleep (frame_sleep_ms);
			}
			Engine.Frame ();
		}
	}

	/// <summary>Frames for that many seconds of real time, at least one; returns the frame count.</summary>
	public int wait (double seconds)
	{
		Stopwatch watch = Stopwatch.StartNew ();
		int n = 0;
		do {
			if (n > 0) {
				Thread.Sleep (frame_sleep_ms);
			}
			Engine.Frame ();
			n++;
		} while (watch.Elapsed.TotalSeconds < seconds);
		return n;
	}

	public void command (string line)
	{
		line = (line ?? "").Trim ();
		if (line == "" || line.StartsWith ("#")) {
			return;
		}
		int space = line.IndexOf (' ');
		string verb = space < 0 ? line : line.Substring (0, space);
		string rest = space < 0 ? "" : line.Substring (space + 1).Trim ();
		string[] args = rest == "" ? new string[0] : rest.Split (new [] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

		switch (verb) {
		case "wait":
			say ("waited " + rest + " s, " + wait (number (args [0])) + " frames");
			break;
		case "frames":
			frames (int.Parse (args [0], CultureInfo.InvariantCulture));
			say ("ran " + args [0] + " frames");
			break;
		case "scene":
			load (rest);
			break;
		case "press":
			press (rest);
			break;
		case "text":
			set_text (args [0], rest.Length > args [0].Length ? rest.Substring (args [0].Length + 1) : "");
			break;
		case "look":
			look (number (args [0]), number (args [1]));
			break;
		case "click":
			GUI.click (rest);
			say ("click " + rest);
			break;
		case "add":
			add (args [0], tokens (rest.Substring (args [0].Length)));
			break;
		case "qrcode":
			qrcode (rest);
			break;
		case "video-end":
			RenderHeads.Media.AVProVideo.MediaPlayer.host_video_end ();
			MediaPlayerCtrl.host_video_end ();
			say ("video end");
			break;
		case "network":
			bool on = args.Length > 0 && args [0] == "on";
			Application.internetReachability = on ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
			say ("network " + (on ? "on" : "off"));
			break;
		case "gyro":
			Input.gyro.rotationRate = vector (args);
			Input.gyro.rotationRateUnbiased = vector (args);
			say ("gyro " + format (vector (args)));
			break;
		case "accel":
			Input.acceleration = vector (args);
			say ("accel " + format (vector (args)));
			break;
		case "gui":
			gui ();
			break;
		case "tree":
			tree ();
			break;
		case "quit":
			quit_requested = true;
			break;
		default:
			say ("unknown command: " + verb);
			break;
		}
	}

	//--------------------------------------------------------------------------------
	// press / text
	//--------------------------------------------------------------------------------
	/// <summary>A tap: the control found by the whole argument (object name, else a Text child's
	/// text), else by the first word with the rest as ARG; the event named after the control is
	/// raised with the control, or with ARG when there is no such object.</summary>
	public void press (string rest)
	{
		string name = rest;
		object data = null;
		GameObject control = find_control (rest);
		if (control == null) {
			int space = rest.IndexOf (' ');
			if (space > 0) {
				name = rest.Substring (0, space);
				data = rest.Substring (space + 1).Trim ();
				control = find_control (name);
			}
		}
		if (control != null) {
			name = control.name;
			data = control;
			Toggle toggle = control.GetComponent<Toggle> ();
			if (toggle != null) {
				toggle.isOn = !toggle.isOn;
			}
		}
		say ("press " + name + (control == null ? (data != null ? " " + data : " (no object)") : control.name != rest ? " (" + rest + ")" : ""));
		EventManager.get_instance ().execute (name, control != null ? control : data);
	}

	/// <summary>The active object of that name, else the control whose Text shows that text (the
	/// Text object itself or its nearest ancestor named like an event, "on_...", else its parent).</summary>
	public GameObject find_control (string name_or_text)
	{
		if (name_or_text == "") {
			return null;
		}
		GameObject go = GameObject.Find (name_or_text);
		if (go != null) {
			return go;
		}
		foreach (GameObject o in live ()) {
			Text text = o.GetComponent<Text> ();
			if (text == null || text.text != name_or_text || !o.activeInHierarchy) {
				continue;
			}
			for (Transform t = o.transform; t != null; t = t.parent) {
				if (t.gameObject.name.StartsWith ("on_")) {
					return t.gameObject;
				}
			}
			return o.transform.parent != null ? o.transform.parent.gameObject : o;
		}
		return null;
	}

	public void set_text (string name, string value)
	{
		GameObject go = GameObject.Find (name);
		Text text = go != null ? go.GetComponent<Text> () : null;
		if (text == null) {
			say ("no Text " + name);
			return;
		}
		text.text = value;
		say ("text " + name + " = " + value);
	}

	//--------------------------------------------------------------------------------
	// look
	//--------------------------------------------------------------------------------
	/// <summary>Turns the Main Camera toward the point a marker with offsets (u, v) percent sits at.</summary>
	public void look (float u, float v)
	{
		Camera cam = Camera.main;
		if (cam == null) {
			say ("no Main Camera");
			return;
		}
		Vector3 target = marker_point (u, v);
		cam.transform.LookAt (target);
		say ("look " + format_number (u) + " " + format_number (v) + " at " + format (target));
	}

	/// <summary>Where ElsatorBase3d.create puts a marker with these offsets: uv_to_spherical(500,
	/// u/100, v/100) as localPosition under the cinema's root_object (the origin without one).</summary>
	public Vector3 marker_point (float u, float v)
	{
		Vector3 local = CardboardUtils.uv_to_spherical (marker_radius, u / 100f, v / 100f);
		elsator_cinema c = cinema ();
		if (c == null || c.root_object == null) {
			return local;
		}
		GameObject probe = new GameObject ("look_probe");
		probe.transform.SetParent (c.root_object.transform);
		probe.transform.localPosition = local;
		Vector3 world = probe.transform.position;
		UnityEngine.Object.DestroyImmediate (probe);
		return world;
	}

	//--------------------------------------------------------------------------------
	// add / qrcode
	//--------------------------------------------------------------------------------
	/// <summary>A new object named TYPE carrying that component, its fields set before Awake:
	/// literals for value fields, GameObjects and components by object name, assets by
	/// Resources path. TYPE+PRIMITIVE (e.g. VideoCopyTexture+Quad) puts it on that primitive.</summary>
	public Component add (string type_name, List<string> assignments)
	{
		string[] shape = type_name.Split ('+');
		type_name = shape [0];
		Type type = Resources.component_type (type_name);
		if (type == null) {
			say ("no component type " + type_name);
			return null;
		}
		Component component = null;
		Engine.build (() => {
			GameObject go = shape.Length > 1 ? GameObject.CreatePrimitive (Enum.Parse<PrimitiveType> (shape [1], true)) : new GameObject ();
			go.name = type_name;
			component = go.AddComponent (type);
			foreach (string a in assignments) {
				int eq = a.IndexOf ('=');
				if (eq <= 0) {
					say ("not field=value: " + a);
					continue;
				}
				Resources.assign (component, a.Substring (0, eq), a.Substring (eq + 1), go, null);
			}
		});
		say ("added " + type_name);
		return component;
	}

	public void qrcode (string code)
	{
		elsator_cinema c = cinema ();
		if (c == null) {
			say ("no cinema");
			return;
		}
		say ("qrcode " + code);
		c.on_qrcode_changed (code);
	}

	public elsator_cinema cinema ()
	{
		elsator_cinema c = elsator_cinema.active;
		if (c != null) {
			return c;
		}
		foreach (GameObject o in live ()) {
			c = o.GetComponent<elsator_cinema> ();
			if (c != null) {
				return c;
			}
		}
		return null;
	}

	//--------------------------------------------------------------------------------
	// gui / tree
	//--------------------------------------------------------------------------------
	public void gui ()
	{
		if (GUI.last_texts.Count == 0) {
			say ("(no gui)");
		}
		foreach (string t in GUI.last_texts) {
			say (t);
		}
	}

	/// <summary>The active objects indented by hierarchy, with their components, the text of Text
	/// components and the texture names of RawImages and Renderers.</summary>
	public void tree ()
	{
		say ("scene " + Application.loadedLevelName);
		foreach (GameObject o in live ()) {
			if (o.transform.parent == null) {
				tree (o, "");
			}
		}
	}

	void tree (GameObject go, string indent)
	{
		if (!go.activeSelf) {
			return;
		}
		List<string> parts = new List<string> ();
		foreach (Component c in go.GetComponents<Component> ()) {
			if (c.GetType () != typeof(Transform)) {
				parts.Add (describe (c));
			}
		}
		// a turned object shows its turn
		Quaternion q = go.transform.localRotation;
		say (indent + go.name + (parts.Count > 0 ? ": " + string.Join (", ", parts) : "") + (Mathf.Abs (q.w) < 0.99999f ? " rotation " + format (q.eulerAngles) : ""));
		foreach (Transform child in go.transform) {
			tree (child.gameObject, indent + "  ");
		}
	}

	static string describe (Component c)
	{
		string s = c.GetType ().Name;
		if (c is Text) {
			s += " \"" + (((Text)c).text ?? "").Replace ("\n", "\\n") + "\"";
		} else if (c is RawImage) {
			Texture texture = ((RawImage)c).texture;
			if (texture != null) {
				s += "(" + texture_name (texture) + ")";
			}
		} else if (c is Renderer) {
			Material material = ((Renderer)c).sharedMaterial;
			if (material != null && material.mainTexture != null) {
				s += "(" + texture_name (material.mainTexture) + ")";
			}
		} else if (c is Toggle) {
			s += ((Toggle)c).isOn ? "(on)" : "(off)";
		}
		if (c is Behaviour && !((Behaviour)c).enabled) {
			s += " disabled";
		}
		return s;
	}

	static string texture_name (Texture texture)
	{
		return string.IsNullOrEmpty (texture.name) ? texture.width + "x" + texture.height : texture.name;
	}

	//--------------------------------------------------------------------------------
	// helpers
	//--------------------------------------------------------------------------------
	void say (string line)
	{
		output.WriteLine (line);
	}

	static List<GameObject> live ()
	{
		return Engine.objects ().Where (o => o != null).ToList ();
	}

	static float number (string s)
	{
		return float.Parse (s, NumberStyles.Float, CultureInfo.InvariantCulture);
	}

	static Vector3 vector (string[] args)
	{
		return new Vector3 (number (args [0]), number (args [1]), number (args [2]));
	}

	static string format_number (float f)
	{
		return f.ToString ("0.###", CultureInfo.InvariantCulture);
	}

	static string format (Vector3 v)
	{
		return "(" + format_number (v.x) + ", " + format_number (v.y) + ", " + format_number (v.z) + ")";
	}

	/// <summary>Splits on spaces; double quotes keep spaces inside a token (and are dropped).</summary>
	static List<string> tokens (string s)
	{
		List<string> result = new List<string> ();
		System.Text.StringBuilder token = new System.Text.StringBuilder ();
		bool quoted = false, any = false;
		foreach (char ch in s) {
			if (ch == '"') {
				quoted = !quoted;
				any = true;
			} else if (ch == ' ' && !quoted) {
				if (any) {
					result.Add (token.ToString ());
				}
				token.Clear ();
				any = false;
			} else {
				token.Append (ch);
				any = true;
			}
		}
		if (any) {
			result.Add (token.ToString ());
		}
		return result;
	}
}
