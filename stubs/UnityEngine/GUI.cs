// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIStyleState, GUISkin, GUIContent, GUILayoutOption):
// nothing is drawn; buttons are clicked by label with GUI.Click, and what was drawn is listed in GUI.LastFrameLabels.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUIStyleState
	{
		public Color textColor = Color.black;
		public Texture2D background;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyleState hover = new GUIStyleState();
		public int fontSize;
		public bool wordWrap;
		public Font font;
		public GUIStyle() { }
		/// <summary>
		/// Only the normal text colour, font size, word wrap and font are copied. The hover state
		/// and the normal background stay at their defaults. Unity's copy constructor copies every
		/// setting of the source style.
		/// </summary>
		public GUIStyle(GUIStyle other) { normal.textColor = other.normal.textColor; fontSize = other.fontSize; wordWrap = other.wordWrap; font = other.font; }
	}

	public class GUISkin
	{
		public GUIStyle label = new GUIStyle();
		public GUIStyle button = new GUIStyle();
		public GUIStyle box = new GUIStyle();
	}

	public class GUIContent
	{
		public string text;
		public Texture image;
		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { this.image = image; }
	}

	public sealed class GUILayoutOption { internal GUILayoutOption() { } }

	public static class GUI
	{
		static List<KeyValuePair<string, int>> clicks = new List<KeyValuePair<string, int>>();
		static List<KeyValuePair<string, int>> pending = new List<KeyValuePair<string, int>>();
		static Dictionary<string, int> seen = new Dictionary<string, int>();
		static List<string> drawing = new List<string>();
		static bool inPass;

		public static Color color = Color.white;
		public static Color backgroundColor = Color.white;
		public static Color contentColor = Color.white;
		/// <summary>
		/// Clicked never reads this flag, so a queued click still reaches a button or toggle drawn
		/// while it is false. In Unity, controls drawn while GUI.enabled is false ignore input.
		/// </summary>
		public static bool enabled = true;
		public static int depth;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static GUISkin skin = new GUISkin();

		/// <summary>What the last OnGUI pass drew, one entry each: "button: X", "toggle: X", "label: X", "box: X", "text: X".</summary>
		public static List<string> LastFrameLabels = new List<string>();

		/// <summary>Queues a click on the n-th button (or toggle) labelled <paramref name="label"/> in the next OnGUI pass.</summary>
		public static void Click(string label, int n = 1) { clicks.Add(new KeyValuePair<string, int>(label, n)); }

		internal static void BeginFrame()
		{
			pending = clicks;
			clicks = new List<KeyValuePair<string, int>>();
			seen.Clear();
			drawing = new List<string>();
			inPass = true;
		}

		internal static void EndFrame()
		{
			inPass = false;
			LastFrameLabels = drawing;
			foreach (KeyValuePair<string, int> c in pending)
			{
				Debug.LogWarning("GUI.Click: no button \"" + c.Key + "\" #" + c.Value + " was drawn");
			}
			pending.Clear();
		}

		internal static void Reset() { clicks.Clear(); pending.Clear(); LastFrameLabels = new List<string>(); inPass = false; }

		internal static void Note(string kind, string text) { if (inPass) drawing.Add(kind + ": " + text); }

		// Records a clickable control; true when a queued click names it.
		internal static bool Clicked(string kind, string text)
		{
			text = text ?? "";
			Note(kind, text);
			int count;
			seen.TryGetValue(text, out count);
			seen[text] = ++count;
			int i = pending.FindIndex(c => c.Key == text && c.Value == count);
			if (i < 0) return false;
			pending.RemoveAt(i);
			return true;
		}

		public static bool Button(Rect position, string text) { return Clicked("button", text); }
		public static bool Button(Rect position, GUIContent content) { return Clicked("button", content.text); }
		public static bool Toggle(Rect position, bool value, string text) { return Clicked("toggle", text) ? !value : value; }
		public static void Label(Rect position, string text) { Note("label", text); }
		public static void Label(Rect position, string text, GUIStyle style) { Note("label", text); }
		public static void Box(Rect position, string text) { Note("box", text); }
		public static string TextField(Rect position, string text) { Note("text", text); return text; }
		public static string TextArea(Rect position, string text) { Note("text", text); return text; }
		public static void DrawTexture(Rect position, Texture image) { }
	}

	public static class GUILayout
	{
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Clicked("button", text); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Clicked("button", text); }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Clicked("toggle", text) ? !value : value; }
		public static void Label(string text, params GUILayoutOption[] options) { GUI.Note("label", text); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Note("label", text); }
		public static void Box(string text, params GUILayoutOption[] options) { GUI.Note("box", text); }
		public static string TextArea(string text, params GUILayoutOption[] options) { GUI.Note("text", text); return text; }
		public static string TextField(string text, params GUILayoutOption[] options) { return text; }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void Space(float pixels) { }
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static GUILayoutOption MaxWidth(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption MaxHeight(float height) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(); }
	}
}
