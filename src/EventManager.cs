using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// App-wide events by name: one callback a name, the last add_callback wins (scenes register again
/// on every start).
/// </summary>
public class EventManager {
	private Dictionary<string, Action<object>> callbacks = new Dictionary<string, Action<object>> ();

	private static EventManager instance = null;

	private EventManager () {
	}

	public static EventManager get_instance () {
		if (instance == null) {
			instance = new EventManager ();
		}
		return instance;
	}

	public void add_callback (string name, Action<object> callback) {
		callbacks [name] = callback;
	}

	public void execute (string name, object data) {
		Action<object> callback;
		if (!callbacks.TryGetValue (name, out callback)) {
			Debug.Log ("EventManager: no callback for " + name);
			return;
		}
		callback (data);
	}
}
