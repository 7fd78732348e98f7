// Stand-in for Unity's engine (UnityEngine) in this project: the assets (Material, Texture, Texture2D,
// TextAsset) and Resources.Load, which reads them from the Resources folder beside the binary, prefabs included.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using StbImageSharp;

namespace UnityEngine {

public class Material : Object {
	internal Renderer owner;

	public Texture mainTexture { get; set; }
	public Color color { get; set; } = Color.white;

	internal Material() { }

	public Material(Material source) {
		name = source.name;
		mainTexture = source.mainTexture;
		color = source.color;
	}
}

public class Texture : Object {
	public int width { get; protected set; }
	public int height { get; protected set; }
}

public class Texture2D : Texture {
	byte[] rgba;

	public Texture2D(int width, int height) {
		this.width = width;
		this.height = height;
		rgba = new byte[width * height * 4];
	}

	// PNG or JPG bytes; false (and the texture unchanged) when they can't be decoded.
	public bool LoadImage(byte[] data) {
		try {
			ImageResult image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
			width = image.Width;
			height = image.Height;
			rgba = image.Data;
			return true;
		} catch (Exception) {
			return false;
		}
	}

	// y = 0 is the bottom row, as in Unity; coordinates outside are clamped.
	int index(int x, int y) => ((height - 1 - Math.Clamp(y, 0, height - 1)) * width + Math.Clamp(x, 0, width - 1)) * 4;

	public Color GetPixel(int x, int y) {
		int i = index(x, y);
		return new Color(rgba[i] / 255f, rgba[i + 1] / 255f, rgba[i + 2] / 255f, rgba[i + 3] / 255f);
	}
}

public class TextAsset : Object {
	public TextAsset(string text) {
		this.text = text;
	}

	public string text { get; }
}

public static class Resources {
	// Stand-in: the folder read (Unity's Assets/Resources).
	public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
	internal static bool reading;
	static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
	static readonly string[] extensions = { ".json", ".txt", ".png", ".jpg", ".wav", ".ogg", ".mat", ".prefab" };

	// By path without extension, any case (as Unity); the extension gives the type. Missing: null.
	public static Object Load(string path) {
		string dir = Path.Combine(root, Path.GetDirectoryName(path) ?? ""), stem = Path.GetFileName(path);
		string file = Directory.Exists(dir) ? Directory.GetFiles(dir, stem + ".*", new EnumerationOptions { MatchCasing = MatchCasing.CaseInsensitive })
			.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f).Equals(stem, StringComparison.OrdinalIgnoreCase)
			&& extensions.Contains(Path.GetExtension(f).ToLowerInvariant())) : null;
		if (file == null) {
			return null;
		}
		if (cache.TryGetValue(file, out Object asset) && asset) {
			return asset;
		}
		switch (Path.GetExtension(file).ToLowerInvariant()) {
		case ".json":
		case ".txt":
			asset = new TextAsset(File.ReadAllText(file));
			break;
		case ".png":
		case ".jpg":
			Texture2D texture = new Texture2D(2, 2);
			texture.LoadImage(File.ReadAllBytes(file));
			asset = texture;
			break;
		case ".wav":
		case ".ogg":
			asset = new AudioClip(stem);
			break;
		case ".mat":
			Material material = new Material();
			foreach (string line in File.ReadAllLines(file).Where(l => l.Contains('='))) {
				assign(material, line[..line.IndexOf('=')].Trim(), line[(line.IndexOf('=') + 1)..], null, null);
			}
			asset = material;
			break;
		default:
			asset = read_prefab(File.ReadAllLines(file));
			break;
		}
		asset.name = stem;
		cache[file] = asset;
		return asset;
	}

	// One object a line, two spaces of indent a level: `Name: Comp, Comp(field=value, ref=ChildName)`.
	// `GameObject(active=false, tag=..., layer=...)` sets the object itself; `Transform(localPosition=(0,1,2))`
	// its transform. Values: literals, (x,y[,z[,w]]) for vectors and colors, an object name for GameObject and
	// component fields (that object in the prefab: this one, a descendant, else any), a Resources path for
	// other assets.
	static GameObject read_prefab(string[] lines) {
		List<GameObject> stack = new List<GameObject>();
		List<(object target, string key, string value, GameObject self)> sets = new List<(object, string, string, GameObject)>();
		reading = true;
		try {
			foreach (string line in lines) {
				string body = line.Trim();
				if (body.Length == 0 || body.StartsWith("#")) {
					continue;
				}
				int depth = Math.Min((line.Length - line.TrimStart(' ').Length) / 2, stack.Count), colon = body.IndexOf(':');
				GameObject go = new GameObject((colon < 0 ? body : body[..colon]).Trim());
				stack.RemoveRange(depth, stack.Count - depth);
				if (depth > 0) {
					go.transform.SetParent(stack[depth - 1].transform, false);
				}
				stack.Add(go);
				foreach (string spec in colon < 0 ? new List<string>() : split(body[(colon + 1)..])) {
					int open = spec.IndexOf('(');
					string type_name = (open < 0 ? spec : spec[..open]).Trim();
					object target = type_name == "GameObject" ? go : type_name == "Transform" ? go.transform : add(go, type_name);
					if (target == null || open < 0) {
						continue;
					}
					foreach (string arg in split(spec[(open + 1)..spec.LastIndexOf(')')])) {
						int eq = arg.IndexOf('=');
						sets.Add((target, arg[..eq].Trim(), arg[(eq + 1)..], go));
					}
				}
			}
		} finally {
			reading = false;
		}
		if (stack.Count == 0) {
			return null;
		}
		foreach (var s in sets) {
			assign(s.target, s.key, s.value, s.self, stack[0]);
		}
		return stack[0];
	}

	// Splits on commas outside parentheses and quotes.
	static List<string> split(string s) {
		List<string> parts = new List<string>();
		int depth = 0, start = 0;
		bool quoted = false;
		for (int i = 0; i < s.Length; i++) {
			if (s[i] == '"') {
				quoted = !quoted;
			} else if (!quoted && (s[i] == '(' || s[i] == ')')) {
				depth += s[i] == '(' ? 1 : -1;
			} else if (!quoted && depth == 0 && s[i] == ',') {
				parts.Add(s[start..i].Trim());
				start = i + 1;
			}
		}
		parts.Add(s[start..].Trim());
		return parts.Where(p => p.Length > 0).ToList();
	}

	static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

	// Stand-in only (the host's add uses it too): a component type by simple (or full) name, from any
	// loaded assembly; null when there is none.
	public static Type component_type(string name) {
		if (!types.TryGetValue(name, out Type type)) {
			types[name] = type = new[] { typeof(Component).Assembly }.Concat(AppDomain.CurrentDomain.GetAssemblies())
				.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
				.FirstOrDefault(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && (t.Name == name || t.FullName == name));
		}
		return type;
	}

	static Component add(GameObject go, string name) {
		Type type = component_type(name);
		if (type == null) {
			Debug.LogError("Prefab: no component type " + name);
			return null;
		}
		return go.AddComponent(type);
	}

	// Stand-in only (the host's add uses it too): sets a field or property by name from its text. Objects
	// and components are found by name under self, then under root (with no root, in the scene).
	public static void assign(object target, string key, string raw, GameObject self, GameObject root) {
		raw = raw.Trim();
		if (raw.Length > 1 && raw[0] == '"' && raw[^1] == '"') {
			raw = raw[1..^1];
		}
		if (target is GameObject go && key == "active") {
			go.SetActive(bool.Parse(raw));
			return;
		}
		MemberInfo member = null;
		for (Type t = target.GetType(); t != null && member == null; t = t.BaseType) {
			member = t.GetMember(key, MemberTypes.Field | MemberTypes.Property,
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault();
		}
		try {
			if (member is FieldInfo f) {
				f.SetValue(target, convert(raw, f.FieldType, self, root));
			} else if (member is PropertyInfo p) {
				p.SetValue(target, convert(raw, p.PropertyType, self, root));
			} else {
				Debug.LogError("Prefab: " + target.GetType().Name + " has no field " + key);
			}
		} catch (Exception e) {
			Debug.LogError("Prefab: " + key + "=" + raw + ": " + e.Message);
		}
	}

	static object convert(string raw, Type type, GameObject self, GameObject root) {
		if (type == typeof(string)) {
			return raw;
		}
		if (type.IsEnum) {
			return Enum.Parse(type, raw, true);
		}
		if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) {
			GameObject found = named(self, raw) ?? (root == null ? GameObject.Find(raw) : named(root, raw));
			return type == typeof(GameObject) ? found : found?.GetComponent(type);
		}
		if (typeof(Object).IsAssignableFrom(type)) {
			Object asset = Load(raw);
			return type.IsInstanceOfType(asset) ? asset : null;
		}
		if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Color)) {
			float[] n = raw.Trim('(', ')').Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
				.Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
			return type == typeof(Vector2) ? new Vector2(n[0], n[1])
				: type == typeof(Vector3) ? new Vector3(n[0], n[1], n[2]) : new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1);
		}
		return Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
	}

	static GameObject named(GameObject from, string name) =>
		from?.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).FirstOrDefault(g => g.name == name);
}

}
