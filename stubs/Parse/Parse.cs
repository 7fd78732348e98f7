// Stands in for the Parse Unity SDK and its cloud: ParseClient, ParseObject, ParseQuery and
// ParseInstallation keep their objects in one JSON file, <persistentDataPath>/parse.json:
// { "<ClassName>": [ { "objectId": "...", "createdAt": "ISO-8601", <fields> } ] }.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using UnityEngine;

namespace Parse {

public static class ParseClient {
	/// <summary>
	/// applicationId and dotnetKey are ignored in this stub, unlike the real SDK, which uses them
	/// to reach the Parse server; here Initialize only loads or creates the installation in the
	/// local file.
	/// </summary>
	public static void Initialize(string applicationId, string dotnetKey) {
		ParseInstallation.load_current();
	}
}

public class ParseObject {
	internal Dictionary<string, object> fields = new Dictionary<string, object>();

	public ParseObject(string className) {
		ClassName = className;
	}

	public string ClassName { get; private set; }
	public string ObjectId { get; set; }
	public DateTime? CreatedAt { get; internal set; }

	public object this[string key] {
		get { return fields[key]; }
		set { fields[key] = value; }
	}

	public bool ContainsKey(string key) {
		return fields.ContainsKey(key);
	}

	/// <summary>
	/// This stub writes to the local file at once and returns a completed task, whereas the real
	/// SDK sends the object to the server.
	/// </summary>
	public Task SaveAsync() {
		ParseStore.save(this);
		return Task.CompletedTask;
	}

	public static ParseQuery<ParseObject> GetQuery(string className) {
		return new ParseQuery<ParseObject>(className);
	}
}

public class ParseInstallation : ParseObject {
	public ParseInstallation() : base("_Installation") {
	}

	// Null until ParseClient.Initialize; then the installation kept in the file (made once).
	public static ParseInstallation CurrentInstallation { get; private set; }

	internal static void load_current() {
		ParseObject kept = ParseStore.rows("_Installation").FirstOrDefault();
		CurrentInstallation = new ParseInstallation();
		if (kept != null) {
			CurrentInstallation.ObjectId = kept.ObjectId;
			CurrentInstallation.CreatedAt = kept.CreatedAt;
			CurrentInstallation.fields = kept.fields;
		} else {
			// This stub sets only deviceType, whereas the real SDK also fills fields such as
			// installationId.
			CurrentInstallation["deviceType"] = "android";
			CurrentInstallation.SaveAsync();
		}
	}
}

public class ParseQuery<T> where T : ParseObject {
	string class_name;
	string order_key;
	int skip;
	int limit = 100;

	public ParseQuery(string className) {
		class_name = className;
	}

	ParseQuery<T> with(Action<ParseQuery<T>> change) {
		var copy = (ParseQuery<T>)MemberwiseClone();
		change(copy);
		return copy;
	}

	public ParseQuery<T> OrderByDescending(string key) { return with(q => q.order_key = key); }
	public ParseQuery<T> Skip(int count) { return with(q => q.skip = count); }
	public ParseQuery<T> Limit(int count) { return with(q => q.limit = count); }

	public Task<IEnumerable<T>> FindAsync() {
		IEnumerable<ParseObject> found = ParseStore.rows(class_name);
		if (order_key != null) {
			found = found.OrderByDescending(o => ParseStore.comparable(ParseStore.value(o, order_key)), ParseStore.comparer);
		}
		return Task.FromResult<IEnumerable<T>>(found.Skip(skip).Take(limit).Cast<T>().ToList());
	}
}

static class ParseStore {
	static readonly object gate = new object();

	static string file { get { return Path.Combine(Application.persistentDataPath, "parse.json"); } }

	static JsonObject read() {
		return File.Exists(file) ? (JsonNode.Parse(File.ReadAllText(file)) as JsonObject ?? new JsonObject()) : new JsonObject();
	}

	internal static void save(ParseObject obj) {
		lock (gate) {
			JsonObject store = read();
			if (obj.ObjectId == null) {
				obj.ObjectId = Guid.NewGuid().ToString("N").Substring(0, 10);
				obj.CreatedAt = DateTime.UtcNow;
			}
			var row = new JsonObject { ["objectId"] = obj.ObjectId, ["createdAt"] = obj.CreatedAt.Value.ToString("o", CultureInfo.InvariantCulture) };
			foreach (var field in obj.fields) row[field.Key] = to_json(field.Value);
			JsonArray table = store[obj.ClassName] as JsonArray;
			if (table == null) store[obj.ClassName] = table = new JsonArray();
			JsonNode old = table.FirstOrDefault(r => (string)r["objectId"] == obj.ObjectId);
			if (old != null) table[table.IndexOf(old)] = row; else table.Add(row);
			File.WriteAllText(file, store.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
		}
	}

	static JsonNode to_json(object value) {
		// Pointers are written with __type Pointer, but rows reads them back as a Dictionary, not
		// as the ParseObject the real SDK gives.
		if (value is ParseObject o) return new JsonObject { ["__type"] = "Pointer", ["className"] = o.ClassName, ["objectId"] = o.ObjectId };
		// Dates are stored as a plain ISO-8601 string and come back as a string, unlike the real
		// SDK, which encodes a Date type and returns a DateTime.
		if (value is DateTime d) return JsonValue.Create(d.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture));
		return JsonSerializer.SerializeToNode(value);
	}

	internal static List<ParseObject> rows(string class_name) {
		lock (gate) {
			var result = new List<ParseObject>();
			foreach (JsonNode row in read()[class_name] as JsonArray ?? new JsonArray()) {
				var obj = new ParseObject(class_name);
				foreach (var field in row.AsObject()) {
					if (field.Key == "objectId") obj.ObjectId = (string)field.Value;
					else if (field.Key == "createdAt") obj.CreatedAt = DateTime.Parse((string)field.Value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
					else obj.fields[field.Key] = from_json(field.Value);
				}
				result.Add(obj);
			}
			return result;
		}
	}

	static object from_json(JsonNode node) {
		if (node == null) return null;
		if (node is JsonArray a) return a.Select(from_json).ToList();
		if (node is JsonObject o) return o.ToDictionary(p => p.Key, p => from_json(p.Value));
		JsonElement e = node.GetValue<JsonElement>();
		if (e.ValueKind == JsonValueKind.String) return e.GetString();
		if (e.ValueKind == JsonValueKind.Number) return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
		return e.ValueKind == JsonValueKind.True;
	}

	internal static object value(ParseObject o, string key) {
		if (key == "objectId") return o.ObjectId;
		if (key == "createdAt") return o.CreatedAt;
		return o.fields.TryGetValue(key, out object v) ? v : null;
	}

	// Numbers compare as doubles, objects and pointers by objectId.
	internal static object comparable(object v) {
		if (v is ParseObject p) return p.ObjectId;
		if (v is Dictionary<string, object> d && d.ContainsKey("objectId")) return d["objectId"];
		if (v is IConvertible c && !(v is string) && !(v is bool) && !(v is DateTime)) return c.ToDouble(CultureInfo.InvariantCulture);
		return v;
	}

	internal static readonly IComparer<object> comparer = Comparer<object>.Create((x, y) =>
		x == null ? (y == null ? 0 : -1) : y == null ? 1
		: x.GetType() == y.GetType() && x is IComparable c ? c.CompareTo(y)
		: string.CompareOrdinal(x.ToString(), y.ToString()));
}
}
