// Stand-in for Unity's UnityEngine.Resources: loads Assets/Resources/<path>.<ext> (prefab JSON, images, sounds, text, fonts).
//
// Prefab JSON (this stand-in's own form of a prefab, file <path>.prefab.json):
//   {"name":"X", "active":true, "tag":"Untagged", "layer":0,
//    "transform":{"localPosition":[0,0,0], "localRotation":[0,0,0], "localScale":[1,1,1]},
//    "components":[{"type":"UILabel", "enabled":true,
//                   "fields":{"text":"Hi", "color":[1,1,1,1], "target":{"ref":"Child/Sub"}, "font":{"resource":"Fonts/optima"}}}],
//    "children":[ ...objects of the same shape... ]}
// Every key is optional ("name" defaults to the file name). localRotation is Euler angles [x,y,z] or a quaternion [x,y,z,w].
// "type" is a component class by simple or full name, from any loaded assembly (Assembly-CSharp, -firstpass, UnityEngine).
// "fields" sets fields (public or private, inherited too) or else settable properties, by name. Values:
//   number, string, bool; an enum by name (or number); an array of numbers for a struct, given to its constructor
//   (Vector2/3/4, Color, Color32, Rect, Quaternion; [x,y,z] for a Quaternion is Euler angles; Bounds takes center and size);
//   an array for a T[] or List<T>; {"ref":"A/B"} = the object at that name path below the root ("" = the root):
//   the GameObject, its Transform or the component of the field's type on it; {"resource":"path"} = Resources.Load of that
//   path for the field's type; any other {...} = a new instance of the field's (plain) type with these fields; null.
// A loaded prefab is a template: it is not in the scene and gets no messages; Instantiate makes live copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly string[] prefabExt = { ".prefab.json" };
		static readonly string[] imageExt = { ".png", ".jpg", ".jpeg" };
		static readonly string[] soundExt = { ".wav", ".mp3" };
		static readonly string[] textExt = { ".txt", ".xml", ".json", ".bytes", ".html", ".htm", ".csv" };
		static readonly string[] fontExt = { ".ttf", ".otf" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			if (type == null) type = typeof(Object);
			bool wantComponent = typeof(Component).IsAssignableFrom(type);
			if (wantComponent || type.IsAssignableFrom(typeof(GameObject))) {
				var go = Get(path, prefabExt, f => BuildPrefab(f)) as GameObject;
				if (go != null) return wantComponent ? (Object)go.GetComponent(type) : go;
			}
			if (type.IsAssignableFrom(typeof(Texture2D))) {
				var o = Get(path, imageExt, f => {
					var t = new Texture2D(2, 2);
					t.LoadImage(File.ReadAllBytes(f));
					return t;
				});
				if (o != null) return o;
			}
			if (type.IsAssignableFrom(typeof(AudioClip))) {
				var o = Get(path, soundExt, f => AudioClip.FromFile(f));
				if (o != null) return o;
			}
			if (type.IsAssignableFrom(typeof(TextAsset))) {
				var o = Get(path, textExt, f => new TextAsset(File.ReadAllBytes(f)));
				if (o != null) return o;
			}
			if (type.IsAssignableFrom(typeof(Font))) return Get(path, fontExt, f => new Font());
			return null;
		}

		// Cached per file: loading a path twice answers the same object, as Unity does.
		static Object Get(string path, string[] exts, Func<string, Object> make)
		{
			foreach (var ext in exts) {
				var file = Locate(path + ext);
				if (file == null) continue;
				Object o;
				if (cache.TryGetValue(file, out o) && Object.Alive(o)) return o;
				o = make(file);
				if (o == null) return null;
				if (!(o is GameObject)) o.name = Path.GetFileName(path);
				return cache[file] = o;
			}
			return null;
		}

		// Assets/Resources/<rel>, or a file whose path differs only in letter case (Unity's resource paths ignore case).
		static string Locate(string rel)
		{
			var cur = Application.dataPath + "/Resources";
			if (File.Exists(cur + "/" + rel)) return cur + "/" + rel;
			var parts = rel.Split('/');
			for (int i = 0; i < parts.Length && cur != null; i++) cur = FindCase(cur, parts[i], i < parts.Length - 1);
			return cur;
		}
		static string FindCase(string dir, string name, bool isDir)
		{
			if (!Directory.Exists(dir)) return null;
			foreach (var e in isDir ? Directory.GetDirectories(dir) : Directory.GetFiles(dir))
				if (string.Equals(Path.GetFileName(e), name, StringComparison.OrdinalIgnoreCase)) return e;
			return null;
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
		public static void UnloadAsset(Object asset)
		{
			foreach (var k in new List<string>(cache.Keys)) if (cache[k] == (object)asset) cache.Remove(k);
		}
		public static Object[] FindObjectsOfTypeAll(Type type) { return Object.Collect(type, true, false); }

		internal static List<GameObject> LoadedPrefabs()
		{
			var list = new List<GameObject>();
			foreach (var o in cache.Values) if (o is GameObject && Object.Alive(o)) list.Add((GameObject)o);
			return list;
		}
		internal static void Clear() { cache.Clear(); }

		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		// A component class by full or simple name from the loaded assemblies (the project's ones are loaded if needed).
		internal static Type FindType(string name)
		{
			Type found;
			if (types.TryGetValue(name, out found)) return found;
			foreach (var an in new[] { "Assembly-CSharp", "Assembly-CSharp-firstpass" })
				try { Assembly.Load(an); } catch (Exception) { }
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies()) {
				Type[] all;
				try { all = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types; }
				foreach (var t in all) {
					if (t == null || !typeof(Component).IsAssignableFrom(t)) continue;
					if (t.FullName == name) return types[name] = t;
					if (t.Name == name && found == null) found = t;
				}
			}
			return types[name] = found;
		}

		static GameObject BuildPrefab(string file)
		{
			var opts = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
			using (var doc = JsonDocument.Parse(File.ReadAllText(file), opts)) {
				var fields = new List<KeyValuePair<Component, JsonElement>>();
				var fileName = Path.GetFileName(file);
				var root = BuildNode(doc.RootElement, null, fileName.Substring(0, fileName.Length - prefabExt[0].Length), fields);
				foreach (var kv in fields)
					foreach (var p in kv.Value.EnumerateObject()) SetMember(kv.Key, p.Name, p.Value, root, file);
				return root;
			}
		}

		static GameObject BuildNode(JsonElement e, Transform parent, string defaultName, List<KeyValuePair<Component, JsonElement>> fields)
		{
			JsonElement v;
			var go = new GameObject(e.TryGetProperty("name", out v) ? v.GetString() : defaultName, true);
			if (e.TryGetProperty("active", out v)) go.SetActiveQuiet(v.GetBoolean());
			if (e.TryGetProperty("tag", out v)) go.tag = v.GetString();
			if (e.TryGetProperty("layer", out v)) go.layer = v.GetInt32();
			var t = go.transform;
			if (parent != null) t.Attach(parent);
			if (e.TryGetProperty("transform", out v)) {
				JsonElement x;
				if (v.TryGetProperty("localPosition", out x)) t.localPosition = (Vector3)Convert(x, typeof(Vector3), null, null);
				if (v.TryGetProperty("localRotation", out x)) t.localRotation = (Quaternion)Convert(x, typeof(Quaternion), null, null);
				if (v.TryGetProperty("localScale", out x)) t.localScale = (Vector3)Convert(x, typeof(Vector3), null, null);
			}
			if (e.TryGetProperty("components", out v))
				foreach (var ce in v.EnumerateArray()) {
					var typeName = ce.GetProperty("type").GetString();
					var type = FindType(typeName);
					if (type == null) {
						Debug.LogError("Prefab " + defaultName + ": unknown component type " + typeName);
						continue;
					}
					var c = type == typeof(Transform) ? t : go.AddComponent(type);
					JsonElement x;
					if (c is Behaviour && ce.TryGetProperty("enabled", out x)) ((Behaviour)c).enabledField = x.GetBoolean();
					if (c != null && ce.TryGetProperty("fields", out x)) fields.Add(new KeyValuePair<Component, JsonElement>(c, x));
				}
			if (e.TryGetProperty("children", out v))
				foreach (var ch in v.EnumerateArray()) BuildNode(ch, t, "GameObject", fields);
			return go;
		}

		static void SetMember(object target, string name, JsonElement v, GameObject root, string file)
		{
			const BindingFlags bf = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (var t = target.GetType(); t != null; t = t.BaseType) {
				var f = t.GetField(name, bf | BindingFlags.DeclaredOnly);
				if (f != null) {
					f.SetValue(target, Convert(v, f.FieldType, root, file));
					return;
				}
			}
			var p = target.GetType().GetProperty(name, bf);
			if (p != null && p.CanWrite) p.SetValue(target, Convert(v, p.PropertyType, root, file));
			else Debug.LogWarning(file + ": " + target.GetType().Name + " has no field " + name);
		}

		static object Convert(JsonElement v, Type t, GameObject root, string file)
		{
			var inv = CultureInfo.InvariantCulture;
			switch (v.ValueKind) {
			case JsonValueKind.Null:
				return null;
			case JsonValueKind.True:
			case JsonValueKind.False:
				return v.GetBoolean();
			case JsonValueKind.Number:
				if (t.IsEnum) return Enum.ToObject(t, v.GetInt64());
				if (t == typeof(object)) return v.GetDouble();
				return System.Convert.ChangeType(v.GetDouble(), t, inv);
			case JsonValueKind.String:
				if (t.IsEnum) return Enum.Parse(t, v.GetString(), true);
				if (t == typeof(string) || t == typeof(object)) return v.GetString();
				return System.Convert.ChangeType(v.GetString(), t, inv);
			case JsonValueKind.Array:
				var items = new List<JsonElement>(v.EnumerateArray());
				if (t.IsArray) {
					var arr = Array.CreateInstance(t.GetElementType(), items.Count);
					for (int i = 0; i < items.Count; i++) arr.SetValue(Convert(items[i], t.GetElementType(), root, file), i);
					return arr;
				}
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
					var list = (IList)Activator.CreateInstance(t);
					foreach (var i in items) list.Add(Convert(i, t.GetGenericArguments()[0], root, file));
					return list;
				}
				var n = new float[items.Count];
				for (int i = 0; i < n.Length; i++) n[i] = items[i].GetSingle();
				if (t == typeof(Quaternion) && n.Length == 3) return Quaternion.Euler(n[0], n[1], n[2]);
				if (t == typeof(Bounds)) return new Bounds(new Vector3(n[0], n[1], n[2]), new Vector3(n[3], n[4], n[5]));
				foreach (var ctor in t.GetConstructors()) {
					var ps = ctor.GetParameters();
					if (ps.Length != n.Length) continue;
					var args = new object[n.Length];
					for (int i = 0; i < n.Length; i++) args[i] = System.Convert.ChangeType(n[i], ps[i].ParameterType, inv);
					return ctor.Invoke(args);
				}
				throw new FormatException(file + ": can't make a " + t.Name + " from " + n.Length + " numbers");
			default:
				JsonElement x;
				if (v.TryGetProperty("ref", out x)) {
					var path = x.GetString();
					var tr = path == "" ? root.transform : root.transform.Find(path);
					if (tr == null) {
						Debug.LogWarning(file + ": no object at " + path);
						return null;
					}
					if (typeof(Component).IsAssignableFrom(t)) return tr.GetComponent(t);
					return tr.gameObject;
				}
				if (v.TryGetProperty("resource", out x)) return Load(x.GetString(), t);
				var obj = Activator.CreateInstance(t, true);
				foreach (var p in v.EnumerateObject()) SetMember(obj, p.Name, p.Value, root, file);
				return obj;
			}
		}
	}
}
