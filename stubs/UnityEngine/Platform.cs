// Stand-in for Unity's device services Handheld, TouchScreenKeyboard(+Type), SystemInfo and Profiler: fixed or settable values.
using System;

namespace UnityEngine
{
	public static class Handheld
	{
		public static void Vibrate() { }
	}

	public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

	/// <summary>The on-screen keyboard; a test or the player types by setting <c>text</c> and <c>done</c> on TouchScreenKeyboard.current.</summary>
	public class TouchScreenKeyboard
	{
		public string text = "";
		public bool active;
		public bool done;
		public bool wasCanceled;
		public TouchScreenKeyboardType type;

		public static bool hideInput;
		public static bool isSupported { get { return true; } }
		public static TouchScreenKeyboard current { get; private set; }
		public static bool visible { get { return current != null && current.active; } }
		public static Rect area { get { return new Rect(0f, 0f, 0f, 0f); } }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
		{
			current = new TouchScreenKeyboard { text = text ?? "", type = keyboardType, active = true };
			return current;
		}
	}

	public static class SystemInfo
	{
		public static string operatingSystem = "Android OS 4.4 / API-19";
		public static bool supportsImageEffects = true;
	}

	public static class Profiler
	{
		public static uint GetMonoUsedSize() { return (uint)Math.Min(uint.MaxValue, GC.GetTotalMemory(false)); }
		public static uint GetMonoHeapSize() { return (uint)Math.Min(uint.MaxValue, Math.Max(GC.GetGCMemoryInfo().HeapSizeBytes, GC.GetTotalMemory(false))); }
		/// <summary>Textures count 4 bytes a pixel; other objects 0.</summary>
		public static int GetRuntimeMemorySize(Object o) { Texture t = o as Texture; return t != null ? t.width * t.height * 4 : 0; }
	}
}
