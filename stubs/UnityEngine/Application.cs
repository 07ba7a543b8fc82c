// Stand-in for Unity's UnityEngine.Application (+LogCallback, RuntimePlatform, SystemLanguage, NetworkReachability): paths, platform, URLs, quit.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown = 42 }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static LogCallback logCallback;
		static int mainThreadId;
		static string dataPathValue, streamingAssetsPathValue, persistentDataPathValue;

		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static bool isPlaying = true;
		/// <summary>The last level asked for with LoadLevel (scenes are not loaded here, only recorded).</summary>
		public static string loadedLevelName = "";

		// Background-thread exceptions are logged and that thread is parked, so the process lives on as in Unity.
		[ModuleInitializer]
		internal static void Init()
		{
			mainThreadId = Thread.CurrentThread.ManagedThreadId;
			AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
		}

		// Kept the last handler (the frame loop moves it back each frame), so that the project's own
		// handlers (NMExceptionHandler) run before this one parks the thread.
		internal static void KeepExceptionHandlerLast()
		{
			AppDomain.CurrentDomain.UnhandledException -= OnUnhandledException;
			AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
		}

		static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			Exception ex = e.ExceptionObject as Exception;
			Debug.LogException(ex ?? new Exception(Convert.ToString(e.ExceptionObject)));
			if (Thread.CurrentThread.ManagedThreadId != mainThreadId)
			{
				Thread.CurrentThread.IsBackground = true;
				Thread.Sleep(Timeout.Infinite);
			}
		}

		/// <summary>&lt;root&gt;/Assets; root from UNITY_PROJECT_ROOT or the nearest folder above the working or base directory holding Assets and Assembly-CSharp.csproj.</summary>
		public static string dataPath
		{
			get { return dataPathValue ?? (dataPathValue = Path.Combine(FindRoot(), "Assets")); }
			set { dataPathValue = value; }
		}

		public static string streamingAssetsPath
		{
			get { return streamingAssetsPathValue ?? dataPath + "/StreamingAssets"; }
			set { streamingAssetsPathValue = value; }
		}

		public static string persistentDataPath
		{
			get
			{
				// Laid out as on a device's storage (<storage>/Android/data/<app>/files), so that paths the
				// code builds above it (the gallery's DCIM) stay inside <tmp>/tbreader.
				string path = persistentDataPathValue ?? Path.Combine(Path.GetTempPath(), "tbreader", "Android", "data", "reader", "files");
				Directory.CreateDirectory(path);
				return path;
			}
			set { persistentDataPathValue = value; }
		}

		static string FindRoot()
		{
			string root = Environment.GetEnvironmentVariable("UNITY_PROJECT_ROOT");
			if (!string.IsNullOrEmpty(root)) return Path.GetFullPath(root);
			foreach (string start in new string[] { Environment.CurrentDirectory, AppContext.BaseDirectory })
			{
				for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				{
					if (Directory.Exists(Path.Combine(dir.FullName, "Assets")) && File.Exists(Path.Combine(dir.FullName, "Assembly-CSharp.csproj")))
						return dir.FullName;
				}
			}
			return Environment.CurrentDirectory;
		}

		public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		public static void Quit() { FrameLoop.QuitRequested = true; }
		public static void LoadLevel(string name) { loadedLevelName = name; Debug.Log("LoadLevel: " + name); }
	}
}
