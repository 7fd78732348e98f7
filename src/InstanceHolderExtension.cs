using UnityEngine;
using System.Runtime.CompilerServices;

/// <summary>
/// Attaches one C# object to a GameObject and gets it back. Kept beside the object, not in a
/// component, so an Instantiate copy of the object starts without it.
/// </summary>
public static class InstanceHolderExtension {
	private static ConditionalWeakTable<GameObject, object> instances = new ConditionalWeakTable<GameObject, object> ();

	/// <summary>
	/// With overwrite false an instance already held stays.
	/// </summary>
	public static void SetInstance<T> (this GameObject go, T instance, bool overwrite = true) {
		object held;
		if (overwrite || !instances.TryGetValue (go, out held)) {
			instances.AddOrUpdate (go, instance);
		}
	}

	/// <summary>
	/// The held object when it is a T, else default.
	/// </summary>
	public static T GetInstance<T> (GameObject go) {
		object held;
		if (go != null && instances.TryGetValue (go, out held) && held is T) {
			return (T)held;
		}
		return default (T);
	}
}
