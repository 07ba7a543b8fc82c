// Stand-in for Unity's UnityEngine.Debug and LogType: log lines go to standard output and to the Application log callback.
using System;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		static readonly object gate = new object();
		public static bool isDebugBuild = true;

		public static void Log(object message) { Write(LogType.Log, Text(message), ""); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Write(LogType.Warning, Text(message), ""); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Write(LogType.Error, Text(message), Environment.StackTrace); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
		public static void LogException(Exception exception)
		{
			if (exception == null) { LogError("null exception"); return; }
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
		}

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }

		// One line on standard output (warnings, errors and exceptions prefixed by their type), then the callback.
		static void Write(LogType type, string condition, string stackTrace)
		{
			lock (gate)
			{
				Console.Out.WriteLine(type == LogType.Log ? condition : type + ": " + condition);
				Console.Out.Flush();
			}
			Application.LogCallback callback = Application.logCallback;
			if (callback != null)
			{
				callback(condition, stackTrace, type);
			}
		}
	}
}
