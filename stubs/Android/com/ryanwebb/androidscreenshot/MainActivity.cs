// Device stand-in for the Java class com.ryanwebb.androidscreenshot.MainActivity: its media scan, which adds a saved picture to the gallery.
using System.IO;
using UnityEngine;

namespace com.ryanwebb.androidscreenshot
{
	public class MainActivity
	{
		/// <summary>Paths the scan has added to the gallery.</summary>
		public static readonly System.Collections.Generic.List<string> Gallery = new System.Collections.Generic.List<string>();

		/// <summary>Adds the file to the gallery; false while the file is not (yet) written.</summary>
		public static bool scanMedia(string path)
		{
			if (!File.Exists(path)) return false;
			if (!Gallery.Contains(path)) Gallery.Add(path);
			Debug.Log("MediaScanner: scanned " + path);
			return true;
		}
	}
}
