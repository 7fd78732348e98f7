// Stand-in for Unity's engine (UnityEngine) in this project: Object, GameObject, Component, Behaviour,
// MonoBehaviour, Coroutine and the scene graph's bookkeeping (Instantiate copies, destroyed-is-null).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute { }

public class Object {
	string object_name;
	internal bool destroyed;

	public virtual string name { get { return object_name; } set { object_name = value; } }

	// A destroyed object compares equal to null, as in Unity.
	static bool dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
	public static bool operator ==(Object a, Object b) => dead(a) || dead(b) ? dead(a) && dead(b) : ReferenceEquals(a, b);
	public static bool operator !=(Object a, Object b) => !(a == b);
	public static implicit operator bool(Object o) => !dead(o);
	/// <summary>
	/// Equals compares references only, so a destroyed object is not Equals(null) here, while
	/// Unity's Equals follows the same rule as ==.
	/// </summary>
	public override bool Equals(object o) => ReferenceEquals(this, o);
	public override int GetHashCode() => base.GetHashCode();
	public override string ToString() => name + " (" + GetType().FullName + ")";

	// At the end of the frame.
	public static void Destroy(Object obj) => Engine.destroy_later(obj);
	public static void DestroyImmediate(Object obj) => Engine.destroy_now(obj);

	public static void DontDestroyOnLoad(Object target) {
		GameObject go = target as GameObject ?? (target as Component)?.gameObject;
		if (go != null) {
			go.kept = true;
		}
	}

	public static T Instantiate<T>(T original) where T : Object => (T)copy(original, null, null);

	public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => copy(original, position, rotation);

	// Copies the whole hierarchy of a GameObject (or a component's one) with its components; references
	// to objects and components inside the copied hierarchy are pointed at their copies, lists are copied.
	static Object copy(Object original, Vector3? position, Quaternion? rotation) {
		GameObject source = original as GameObject ?? (original as Component)?.gameObject;
		if (source == null) {
			Object asset = (Object)original.MemberwiseClone();
			asset.destroyed = false;
			return asset;
		}
		Dictionary<Object, Object> map = new Dictionary<Object, Object>();
		List<GameObject> copies = new List<GameObject>();
		foreach (GameObject go in source.transform.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject)) {
			GameObject c = (GameObject)go.MemberwiseClone();
			c.destroyed = c.template = c.kept = false;
			map[go] = c;
			copies.Add(c);
			foreach (Component component in go.components) {
				// MemberwiseClone copies every field, private and non-serialized ones too; Unity's
				// Instantiate copies only serialized fields, so the other fields start at their
				// initial values there.
				Component cc = (Component)component.MemberwiseClone();
				cc.destroyed = false;
				if (cc is MonoBehaviour b) {
					b.awoken = b.started = false;
				}
				map[component] = cc;
			}
		}
		foreach (Object o in map.Values) {
			remap(o, map);
		}
		GameObject root = (GameObject)map[source];
		root.transform.detach();
		root.name = source.name + "(Clone)";
		if (position.HasValue) {
			root.transform.position = position.Value;
			root.transform.rotation = rotation.Value;
		}
		foreach (GameObject go in copies) {
			Engine.live.Add(go);
		}
		foreach (GameObject go in copies) {
			foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray()) {
				Engine.wake(b);
			}
		}
		return map[original];
	}

	static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();

	static void remap(object target, Dictionary<Object, Object> map) {
		Type type = target.GetType();
		if (!fields.TryGetValue(type, out FieldInfo[] list)) {
			List<FieldInfo> found = new List<FieldInfo>();
			for (Type t = type; t != null; t = t.BaseType) {
				found.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(f => !f.FieldType.IsValueType && f.FieldType != typeof(string)));
			}
			fields[type] = list = found.ToArray();
		}
		foreach (FieldInfo f in list) {
			object value = f.GetValue(target);
			if (value is Object o && map.TryGetValue(o, out Object mapped)) {
				f.SetValue(target, mapped);
			} else if (value is Array array && array.Rank == 1) {
				Array copied = (Array)array.Clone();
				for (int i = 0; i < copied.Length; i++) {
					copied.SetValue(mapped_item(copied.GetValue(i), map), i);
				}
				f.SetValue(target, copied);
			} else if (value is IList items && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>)) {
				IList copied = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in items) {
					copied.Add(mapped_item(item, map));
				}
				f.SetValue(target, copied);
			}
		}
	}

	static object mapped_item(object item, Dictionary<Object, Object> map) =>
		item is Object o && map.TryGetValue(o, out Object mapped) ? mapped : item;
}

public sealed class GameObject : Object {
	internal List<Component> components = new List<Component>();
	internal bool template, kept, dying;
	bool active = true;

	public Transform transform { get; private set; }
	public int layer { get; set; }
	public string tag { get; set; } = "Untagged";

	public GameObject() : this("New Game Object") { }

	// Objects made while Resources reads a prefab are its template: not in the scene, never woken.
	public GameObject(string name) {
		this.name = name;
		template = Resources.reading;
		transform = new Transform { gameObject = this };
		components.Add(transform);
		if (!template) {
			Engine.live.Add(this);
		}
	}

	public bool activeSelf => active;
	public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

	public void SetActive(bool value) {
		if (active == value) {
			return;
		}
		active = value;
		// Deactivating calls nothing here, while Unity sends OnDisable to the behaviours of an
		// object that leaves the active hierarchy.
		if (value && activeInHierarchy) {
			Engine.activated(this);
		}
	}

	public T GetComponent<T>() {
		foreach (Component c in components) {
			if (c is T t) {
				return t;
			}
		}
		return default(T);
	}

	public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
	public T[] GetComponents<T>() => components.OfType<T>().ToArray();
	public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

	// Depth first, this object first; inactive objects only when asked (Unity's default leaves them out).
	public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
		List<T> found = new List<T>();
		collect(this, includeInactive, found);
		return found.ToArray();
	}

	static void collect<T>(GameObject go, bool inactive, List<T> found) {
		if (!inactive && !go.activeInHierarchy) {
			return;
		}
		found.AddRange(go.components.OfType<T>());
		foreach (Transform child in go.transform.children) {
			collect(child.gameObject, inactive, found);
		}
	}

	public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

	// A RectTransform takes the place of the object's Transform, as in Unity.
	public Component AddComponent(Type type) {
		Component c = (Component)Activator.CreateInstance(type, true);
		c.gameObject = this;
		if (c is Transform t) {
			if (transform.GetType() == type) {
				return transform;
			}
			t.take_place_of(transform);
			components[0] = transform = t;
			return t;
		}
		components.Add(c);
		if (c is MonoBehaviour b) {
			Engine.wake(b);
		}
		return c;
	}

	// Calls the method on every MonoBehaviour of an active object that has it.
	public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
		bool received = false;
		if (activeInHierarchy) {
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray()) {
				MethodInfo m = Engine.find_method(b.GetType(), methodName, value, true);
				if (m != null) {
					received = true;
					Engine.invoke(b, m, m.GetParameters().Length == 0 ? null : new[] { value });
				}
			}
		}
		if (!received && options == SendMessageOptions.RequireReceiver) {
			Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}

	// An active object by name; a path with '/' walks down from an object named like its first part.
	public static GameObject Find(string name) {
		string[] parts = name.Trim('/').Split('/');
		foreach (GameObject go in Engine.live.ToArray()) {
			if (go.name != parts[0] || !go.activeInHierarchy || (name.StartsWith("/") && go.transform.parent != null)) {
				continue;
			}
			Transform t = parts.Length == 1 ? go.transform : go.transform.Find(string.Join("/", parts.Skip(1)));
			if (t != null && t.gameObject.activeInHierarchy) {
				return t.gameObject;
			}
		}
		return null;
	}

	public static GameObject CreatePrimitive(PrimitiveType type) {
		GameObject go = new GameObject(type.ToString());
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Default-Material" };
		// Only a sphere gets a collider, and no primitive gets a MeshFilter; Unity adds a
		// MeshFilter and a collider fitted to its shape to every primitive.
		if (type == PrimitiveType.Sphere) {
			go.AddComponent<SphereCollider>();
		}
		return go;
	}
}

public class Component : Object {
	public GameObject gameObject { get; internal set; }
	public Transform transform => gameObject.transform;
	public override string name { get { return gameObject?.name; } set { gameObject.name = value; } }
	public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

	public T GetComponent<T>() => gameObject.GetComponent<T>();
	public Component GetComponent(Type type) => gameObject.GetComponent(type);
	public T[] GetComponents<T>() => gameObject.GetComponents<T>();
	public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
	public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

	public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
		gameObject.SendMessage(methodName, value, options);
}

public class Behaviour : Component {
	bool on = true;

	public bool enabled {
		get { return on; }
		set {
			if (on == value) {
				return;
			}
			on = value;
			// Disabling calls nothing here, while Unity sends OnDisable to a MonoBehaviour on an
			// active object when it is turned off.
			if (value && this is MonoBehaviour b && b.awoken && gameObject.activeInHierarchy) {
				Engine.call(b, "OnEnable");
			}
		}
	}
}

// Awake, OnEnable, Start, Update, OnGUI and OnDestroy are found by name (any visibility, base classes too)
// and called by Engine.
public class MonoBehaviour : Behaviour {
	internal bool awoken, started;

	public Coroutine StartCoroutine(IEnumerator routine) => Engine.start_coroutine(this, routine);

	public Coroutine StartCoroutine(string methodName, object value = null) {
		MethodInfo m = Engine.find_method(GetType(), methodName, value, value != null);
		if (m == null) {
			Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
			return null;
		}
		return StartCoroutine((IEnumerator)Engine.invoke(this, m, m.GetParameters().Length == 0 ? null : new[] { value }));
	}
}

// A running coroutine: an IEnumerator advanced once a frame by Engine; a yielded WWW holds it until done.
public sealed class Coroutine {
	internal MonoBehaviour owner;
	internal IEnumerator routine;
	internal object waiting;
	internal bool done;
	internal int frame;

	/// <summary>
	/// Only a yielded WWW counts as not ready here, so WaitForSeconds or another Coroutine does not
	/// hold the routine through this check, unlike Unity, which waits on them.
	/// </summary>
	internal bool ready => !(waiting is WWW w) || w.isDone;

	internal void step() {
		frame = Engine.frame_count;
		try {
			if (routine.MoveNext()) {
				waiting = routine.Current;
				return;
			}
		} catch (Exception e) {
			Debug.LogException(e);
		}
		done = true;
	}
}

}
