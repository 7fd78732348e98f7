using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

/// <summary>
/// A second reading of a tour object's JSON. fill copies each of the reader's public fields onto
/// every field of that name in the model's class hierarchy, so fields a subclass declares again
/// (ElsatorAction.offset_x_ratio, ElsatorInput.size...) carry the value at every level; then it
/// points the model's references at the shared objects in DataManager with the same _id. media and
/// destination stay for DataManager.post_initialize.
/// </summary>
public class ElsatorBaseReader {
	public string _id = string.Empty;

	public void fill (ElsatorBase model) {
		foreach (FieldInfo source in GetType ().GetFields (BindingFlags.Public | BindingFlags.Instance)) {
			foreach (FieldInfo target in fields (model.GetType ()).Where (f => f.Name == source.Name)) {
				if (target.FieldType.IsAssignableFrom (source.FieldType)) {
					target.SetValue (model, source.GetValue (this));
				}
			}
		}

		DataManager data = DataManager.get_instance ();
		foreach (FieldInfo field in fields (model.GetType ())) {
			if (field.FieldType == typeof (ElsatorFile)) {
				field.SetValue (model, shared_file ((ElsatorFile)field.GetValue (model)));
			} else if (field.FieldType == typeof (List<ElsatorFile>) && field.GetValue (model) != null) {
				field.SetValue (model, ((List<ElsatorFile>)field.GetValue (model)).Select (shared_file).ToList ());
			}
		}
		model.effect_press = shared (data.effects, model.effect_press);
		model.relative_input = shared (data.inputs, model.relative_input);
		model.relative_inputs = model.relative_inputs.Select (i => (ElsatorBase)shared (data.inputs, i)).ToList ();
		model.parent_hotspot = shared (data.hotspots, model.parent_hotspot);
	}

	/// <summary>
	/// Every public instance field of the hierarchy, hidden ones included.
	/// </summary>
	private static IEnumerable<FieldInfo> fields (Type type) {
		for (Type t = type; t != null; t = t.BaseType) {
			foreach (FieldInfo field in t.GetFields (BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
				yield return field;
			}
		}
	}

	/// <summary>
	/// The shared object with the stub's _id (null when there is none); null stays null.
	/// </summary>
	private static T shared<T> (List<T> pool, ElsatorBase stub) where T : ElsatorBase {
		return stub == null ? null : pool.FirstOrDefault (p => p._id == stub._id);
	}

	private static ElsatorFile shared_file (ElsatorFile stub) {
		return stub == null ? null : DataManager.get_instance ().files.FirstOrDefault (f => f._id == stub._id);
	}
}
