// Stand-in for UnityEngine.PlayerPrefs: one JSON file, Application.persistentDataPath/PlayerPrefs.json,
// written on every change. A key holds one value of one type, as in Unity.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {

public static class PlayerPrefs {
	class Store {
		public Dictionary<string, string> strings = new Dictionary<string, string>();
		public Dictionary<string, int> ints = new Dictionary<string, int>();
		public Dictionary<string, float> floats = new Dictionary<string, float>();
	}

	static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
	static Store loaded;
	static string loaded_path;

	static string file_path() {
		return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
	}

	// Read again when persistentDataPath has moved (each test run has its own).
	static Store store() {
		string path = file_path();
		if (loaded == null || path != loaded_path) {
			loaded = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path), options) : new Store();
			loaded_path = path;
		}
		return loaded;
	}

	static void set<T>(Dictionary<string, T> into, string key, T value) {
		Store s = store();
		s.strings.Remove(key);
		s.ints.Remove(key);
		s.floats.Remove(key);
		into[key] = value;
		Save();
	}

	public static void SetString(string key, string value) { set(store().strings, key, value); }
	public static void SetInt(string key, int value) { set(store().ints, key, value); }
	public static void SetFloat(string key, float value) { set(store().floats, key, value); }

	public static string GetString(string key, string defaultValue = "") {
		return store().strings.TryGetValue(key, out string value) ? value : defaultValue;
	}

	public static int GetInt(string key, int defaultValue = 0) {
		return store().ints.TryGetValue(key, out int value) ? value : defaultValue;
	}

	public static float GetFloat(string key, float defaultValue = 0) {
		return store().floats.TryGetValue(key, out float value) ? value : defaultValue;
	}

	public static void Save() {
		string path = file_path();
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, JsonSerializer.Serialize(store(), options));
	}
}

}
