using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace simple_json {

/// <summary>
/// JSON to objects by public field name (System.Text.Json's reader): nested objects, List&lt;T&gt;,
/// enums by name or number, numbers, bools and strings. A key the JSON lacks keeps the field's
/// initializer; unknown keys are skipped. A field a subclass declares again gets the value in the
/// most-derived declaration. A reference {"_id": "…"} becomes an object of the field's type
/// carrying that _id (DataManager re-points it later).
/// </summary>
public class JsonFill {
	public static T create<T> (string json) {
		if (string.IsNullOrEmpty (json)) {
			return default (T);
		}
		JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
		using (JsonDocument document = JsonDocument.Parse (json, options)) {
			return (T)convert (document.RootElement, typeof (T));
		}
	}

	/// <summary>
	/// The TextAsset at Resources/path; default(T) when there is none.
	/// </summary>
	public static T create_from_resource<T> (string path) {
		TextAsset asset = Resources.Load (path) as TextAsset;
		if (asset == null) {
			return default (T);
		}
		return create<T> (asset.text);
	}

	private static object convert (JsonElement element, Type type) {
		if (element.ValueKind == JsonValueKind.Null) {
			return type.IsValueType ? Activator.CreateInstance (type) : null;
		}
		if (type == typeof (string)) {
			return element.ValueKind == JsonValueKind.String ? element.GetString () : element.GetRawText ();
		}
		if (type.IsEnum) {
			return element.ValueKind == JsonValueKind.String ? Enum.Parse (type, element.GetString (), true) : Enum.ToObject (type, element.GetInt64 ());
		}
		if (type.IsPrimitive) {
			object raw = element.ValueKind == JsonValueKind.String ? element.GetString ()
				: element.ValueKind == JsonValueKind.Number ? element.GetDouble () : element.GetBoolean ();
			return Convert.ChangeType (raw, type, CultureInfo.InvariantCulture);
		}
		if (type.IsGenericType && type.GetGenericTypeDefinition () == typeof (List<>)) {
			IList list = (IList)Activator.CreateInstance (type);
			foreach (JsonElement item in element.EnumerateArray ()) {
				list.Add (convert (item, type.GetGenericArguments () [0]));
			}
			return list;
		}
		object instance = Activator.CreateInstance (type, true);
		foreach (JsonProperty property in element.EnumerateObject ()) {
			FieldInfo field = most_derived_field (type, property.Name);
			if (field != null) {
				field.SetValue (instance, convert (property.Value, field.FieldType));
			}
		}
		return instance;
	}

	private static FieldInfo most_derived_field (Type type, string name) {
		for (Type t = type; t != null; t = t.BaseType) {
			FieldInfo field = t.GetField (name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
			if (field != null) {
				return field;
			}
		}
		return null;
	}
}

}
