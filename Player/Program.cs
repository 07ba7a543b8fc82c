using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// The start: builds what the app's Unity scene held, then runs the frame loop and takes typed
	/// commands on standard input, one a line, standing in for a person at the device.
	/// </summary>
	public static class Program
	{
		/// <summary>Game time each command lets pass, so that what it set off shows.</summary>
		public const float SecondsPerCommand = 0.2f;

		public static int Main(string[] args)
		{
			// "reader": the reader alone on its UI root, as a scene holding only the reader and its samples.
			if (args.Length > 0 && args[0] == "reader") {
				// No frame picks LocalizationX's language from the system's here, as FinnFrame does in the app.
				ReaderScene.Localization();
				LocalizationX.instance.currentLanguage = "en";
				ReaderScene.Build();
			} else {
				Scene.Build();
			}
			Run(SecondsPerCommand);
			string line;
			while (!FrameLoop.QuitRequested && (line = Console.ReadLine()) != null) {
				Execute(line);
			}
			return 0;
		}

		/// <summary>Runs one typed command; answers false for one it doesn't know.</summary>
		public static bool Execute(string line)
		{
			string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) {
				return true;
			}
			string rest = string.Join(" ", words.Skip(1));
			Console.WriteLine("> " + line.Trim());
			switch (words[0]) {
			case "wait":
				float seconds;
				if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) {
					Console.WriteLine("not a number: " + rest);
					return false;
				}
				Run(seconds);
				return true;
			case "quit":
				Application.Quit();
				return true;
			case "add":
				Type type = FindType(rest);
				if (type == null) {
					Console.WriteLine("no component type " + rest);
					return false;
				}
				// A prepared object, as the editor drops one with its inspector references set, where
				// the component needs them; else a new object with the component.
				GameObject prepared = Resources.Load("Prefabs/Add/" + type.Name, typeof(GameObject)) as GameObject;
				if (prepared == null) {
					new GameObject(type.Name).AddComponent(type);
				} else if (UIRoot.list.Count > 0) {
					NGUITools.AddChild(UIRoot.list[0].gameObject, prepared);
				} else {
					UnityEngine.Object.Instantiate(prepared);
				}
				break;
			case "gui":
				int n = 1;
				if (words.Length > 2 && int.TryParse(words[words.Length - 1], out n)) {
					rest = string.Join(" ", words.Skip(1).Take(words.Length - 2));
				} else {
					n = 1;
				}
				GUI.Click(rest, n);
				break;
			case "tap":
			case "hold":
			case "drag":
				// The path is the rest of the line less the trailing numbers: tap [N], hold SECONDS [FINGERS], drag DX DY.
				float[] numbers = Numbers(words, words[0] == "tap" ? 0 : words[0] == "hold" ? 1 : 2, words[0] == "tap" ? 1 : 2, out rest);
				if (numbers == null) {
					return false;
				}
				GameObject target = Find(rest, words[0] == "tap" && numbers.Length > 0 ? (int)numbers[0] : 1);
				if (target == null) {
					Console.WriteLine("no object " + rest);
					return false;
				}
				if (words[0] == "tap") {
					UICamera.Tap(target);
				} else if (words[0] == "hold") {
					// With a count of fingers, that many touches rest on the screen meanwhile.
					Touch[] fingers = new Touch[numbers.Length > 1 ? (int)numbers[1] : 0];
					for (int i = 0; i < fingers.Length; i++) {
						fingers[i] = new Touch(i, new Vector2(Screen.width / 2 + 40 * i, Screen.height / 2), TouchPhase.Began);
					}
					Input.SetTouches(fingers);
					UICamera.Hold(target, true);
					Run(numbers[0]);
					UICamera.Hold(target, false);
					Input.SetTouches();
				} else {
					Drag(target, new Vector2(numbers[0], numbers[1]));
				}
				break;
			case "key":
				KeyCode key;
				if (!Enum.TryParse(rest, true, out key)) {
					Console.WriteLine("no key " + rest);
					return false;
				}
				Input.PressKey(key);
				break;
			case "turn":
				// The device turns; the screen follows as far as the app lets it auto-rotate.
				if (rest != "portrait" && rest != "landscape") {
					Console.WriteLine("turn portrait or turn landscape");
					return false;
				}
				Screen.Turn(rest == "portrait" ? ScreenOrientation.Portrait : ScreenOrientation.LandscapeLeft);
				break;
			case "show":
				Show(rest);
				return true;
			default:
				Console.WriteLine("unknown command " + words[0]);
				return false;
			}
			Run(SecondsPerCommand);
			return true;
		}

		/// <summary>
		/// Lets that much game time pass, frame by frame, at the pace of a device's frames, so that
		/// the app's own threads (the book parser, unzipping) get the real time they would have.
		/// </summary>
		public static void Run(float seconds)
		{
			float start = Time.realtimeSinceStartup, end = start + seconds;
			System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
			while (!FrameLoop.QuitRequested && Time.realtimeSinceStartup < end) {
				FrameLoop.Step();
				int ahead = (int)((Time.realtimeSinceStartup - start) * 1000 - clock.ElapsedMilliseconds);
				System.Threading.Thread.Sleep(Math.Max(ahead, 1));
			}
		}

		/// <summary>
		/// A finger that goes down on the object, moves by delta screen pixels over a few frames
		/// (the mouse follows, for code that reads Input) and lifts.
		/// </summary>
		static void Drag(GameObject target, Vector2 delta)
		{
			const int steps = 5;
			Camera camera = NGUITools.FindCameraForLayer(target.layer);
			Vector3 start = camera != null ? camera.WorldToScreenPoint(target.transform.position) : Input.mousePosition;
			Input.SetMouse(start, true);
			FrameLoop.Step();
			UICamera.Hold(target, true);
			for (int i = 1; i <= steps; i++) {
				Input.SetMouse(start + (Vector3)(delta * i / steps), true);
				UICamera.Drag(target, delta / steps);
				FrameLoop.Step();
			}
			UICamera.Hold(target, false);
			Input.SetMouse(start + (Vector3)delta, false);
		}

		/// <summary>
		/// Splits up to max trailing numbers off the words after the command, the path being the rest; prints
		/// an error and answers null when fewer than min of them parse.
		/// </summary>
		static float[] Numbers(string[] words, int min, int max, out string path)
		{
			List<float> numbers = new List<float>();
			float number;
			int last = words.Length - 1;
			while (numbers.Count < max && last > 1 && float.TryParse(words[last], NumberStyles.Float, CultureInfo.InvariantCulture, out number)) {
				numbers.Insert(0, number);
				last--;
			}
			path = string.Join(" ", words.Skip(1).Take(last));
			if (numbers.Count < min) {
				Console.WriteLine(last > 1 ? "not a number: " + words[last] : words[0] + " needs " + min + " number(s) after the path");
				return null;
			}
			return numbers.ToArray();
		}

		public static Type FindType(string name)
		{
			foreach (System.Reflection.Assembly assembly in new[] { typeof(TBLog).Assembly, typeof(UICamera).Assembly, typeof(GameObject).Assembly }) {
				Type type = assembly.GetTypes().FirstOrDefault(t => (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t));
				if (type != null) {
					return type;
				}
			}
			return null;
		}

		/// <summary>The active root objects, or the object at a path of names ("A/B/C").</summary>
		public static GameObject Find(string path, int n = 1)
		{
			string[] names = path.Split('/');
			List<GameObject> matches = new List<GameObject>();
			foreach (Transform start in Tree()) {
				Transform found = start.name == names[0] ? start : null;
				for (int i = 1; found != null && i < names.Length; i++) {
					found = found.FindChild(names[i]);
				}
				if (found != null && !matches.Contains(found.gameObject)) {
					matches.Add(found.gameObject);
				}
			}
			// Active objects count first; a hidden one is found when no active one has that path.
			matches = matches.OrderBy(go => go.activeInHierarchy ? 0 : 1).ToList();
			return n >= 1 && n <= matches.Count ? matches[n - 1] : null;
		}

		static IEnumerable<GameObject> Roots()
		{
			return UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>()
				.Where(t => t.parent == null && t.gameObject.activeInHierarchy).Select(t => t.gameObject);
		}

		/// <summary>The objects under the active roots, root by root, each before its children.</summary>
		static IEnumerable<Transform> Tree()
		{
			Stack<Transform> open = new Stack<Transform>(Roots().Select(r => r.transform).Reverse());
			while (open.Count > 0) {
				Transform t = open.Pop();
				yield return t;
				for (int i = t.childCount - 1; i >= 0; i--) {
					open.Push(t.GetChild(i));
				}
			}
		}

		/// <summary>The stand-in's screen: its orientation and size, the active objects with what they show.</summary>
		static void Show(string path)
		{
			Console.WriteLine("[screen] " + Screen.orientation + " " + Screen.width + "x" + Screen.height);
			if (path.Length > 0) {
				GameObject go = Find(path);
				if (go == null) {
					Console.WriteLine("no object " + path);
				} else {
					Show(go.transform, "");
				}
			} else {
				foreach (GameObject root in Roots()) {
					Show(root.transform, "");
				}
			}
			foreach (string label in GUI.LastFrameLabels) {
				Console.WriteLine("[gui] " + label);
			}
		}

		static void Show(Transform t, string indent)
		{
			if (!t.gameObject.activeSelf) {
				return;
			}
			CultureInfo culture = CultureInfo.InvariantCulture;
			Vector3 at = t.localPosition, turned = t.localEulerAngles, scale = t.localScale;
			// "0;-0;0": a value that rounds to zero prints as 0, not -0.
			string shows = string.Format(culture, at.z == 0 ? " at ({0:0;-0;0},{1:0;-0;0})" : " at ({0:0;-0;0},{1:0;-0;0},{2:0;-0;0})", at.x, at.y, at.z);
			string rotated = string.Format(culture, " rotated ({0:0;-0;0},{1:0;-0;0},{2:0;-0;0})", turned.x, turned.y, turned.z);
			if (rotated != " rotated (0,0,0)") {
				shows += rotated;
			}
			if (scale != Vector3.one) {
				shows += string.Format(culture, " scale ({0:G3},{1:G3},{2:G3})", scale.x, scale.y, scale.z);
			}
			foreach (Component c in t.GetComponents<Component>()) {
				UILabel label = c as UILabel;
				UISprite sprite = c as UISprite;
				UITexture texture = c as UITexture;
				AudioSource sound = c as AudioSource;
				if (c is UIRect && ((UIRect)c).alpha < 1f) {
					shows += string.Format(culture, " alpha {0:0.##}", ((UIRect)c).alpha);
				}
				if (sound != null && sound.isPlaying) {
					shows += string.Format(culture, " playing {0} at {1:0.0} s", sound.clip.name, sound.time);
				}
				if (label != null && label.enabled) {
					shows += " label \"" + label.text + "\"";
				} else if (sprite != null && sprite.enabled) {
					shows += " sprite " + sprite.spriteName;
				} else if (texture != null && texture.enabled && texture.mainTexture != null) {
					shows += " texture " + texture.mainTexture.name;
				}
			}
			PowerUI.WorldUI view = PowerUI.WorldUI.ForObject(t.gameObject);
			if (view != null) {
				string html = System.Text.RegularExpressions.Regex.Replace(view.document.body.innerHTML ?? "", "<[^>]*>|\\s+", " ").Trim();
				shows += " html \"" + (html.Length > 80 ? html.Substring(0, 80) + "..." : html) + "\"";
			}
			Console.WriteLine(indent + t.name + shows);
			for (int i = 0; i < t.childCount; i++) {
				Show(t.GetChild(i), indent + "  ");
			}
		}
	}
}
