// Stand-in for Unity's UnityEngine.PlayerPrefs: typed keys kept as JSON in persistentDataPath/PlayerPrefs.json (loaded lazily, written by Save and at exit).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static Store store;
		static bool dirty, hooked;

		/// <summary>
		/// Unity keeps prefs in the registry or a platform prefs file, while here they are JSON
		/// under persistentDataPath.
		/// </summary>
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Store S
		{
			get
			{
				if (store != null) return store;
				store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
				if (!hooked) { hooked = true; AppDomain.CurrentDomain.ProcessExit += (s, e) => { if (dirty) Save(); }; }
				return store;
			}
		}

		static void Remove(string key) { S.ints.Remove(key); S.floats.Remove(key); S.strings.Remove(key); dirty = true; }

		public static bool HasKey(string key) { return S.ints.ContainsKey(key) || S.floats.ContainsKey(key) || S.strings.ContainsKey(key); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { int v; return S.ints.TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { Remove(key); S.ints[key] = value; }

		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { float v; return S.floats.TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetFloat(string key, float value) { Remove(key); S.floats[key] = value; }

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string v; return S.strings.TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetString(string key, string value) { Remove(key); S.strings[key] = value; }

		public static void Save()
		{
			File.WriteAllText(FilePath, JsonSerializer.Serialize(S));
			dirty = false;
		}

		/// <summary>Forgets the cache (unsaved values too); the next access reads the file again.</summary>
		internal static void Reset() { store = null; dirty = false; }
	}
}
