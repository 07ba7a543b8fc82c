/*
 * Filters log messages by a minimum level and a global switch, then forwards them to Unity's
 * console as plain, warning or error entries. Error messages get the chain of calling methods
 * appended first.
 */
using UnityEngine;
using System.Diagnostics;
using System.Reflection;
using Debug = UnityEngine.Debug;

public static class TBLog {
    
    /// <summary>
    /// Order matters: filtering compares levels numerically, from Verbose lowest to Error highest.
    /// </summary>
    public enum LogLevel {
        Verbose,
        Info,
        Notice,
        Warning,
        Error
    }
    
    public static LogLevel CurrentLogLevel = LogLevel.Verbose;
    
    public static bool Enabled = true;
    
    static Application.LogCallback logCallbackHandler;
    
    public static void RegisterLogCallback(Application.LogCallback handler) {
        logCallbackHandler = handler;
    }
    
    public static void LogMessageWithLevel(object message, LogLevel logLevel) {
        // A message passes only when logging is enabled and its level is at or above
        // CurrentLogLevel; with Warning set, Verbose, Info and Notice are dropped.
        if (!Enabled || logLevel < CurrentLogLevel) {
            return;
        }
        switch (logLevel) {
        case LogLevel.Verbose:
        case LogLevel.Info:
        case LogLevel.Notice:
            // These three levels all look the same in the console.
            Debug.Log(message);
            break;
        case LogLevel.Warning:
            Debug.LogWarning(message);
            break;
        case LogLevel.Error:
            Debug.LogError(message);
            break;
        }
    }
    
    public static void LogVerbose(object message) {
        LogMessageWithLevel(message, LogLevel.Verbose);
    }
    
    public static void LogInfo(object message) {
        LogMessageWithLevel(message, LogLevel.Info);
    }
    
    public static void LogNotice(object message) {
        LogMessageWithLevel(message, LogLevel.Notice);
    }
    
    public static void LogWarning(object message) {
        LogMessageWithLevel(message, LogLevel.Warning);
    }
    
    public static void LogError(string message) {
        LogMessageWithLevel(appendCallStack(message), LogLevel.Error);
    }
    
    static string appendCallStack(string message) {
        StackTrace trace = new StackTrace();
        // Starting at frame 2 skips appendCallStack and LogError, so the list begins at LogError's
        // caller, one Type.Method() per line.
        for (int i = 2; i < trace.FrameCount; ++i) {
            MethodBase method = trace.GetFrame(i).GetMethod();
            message = message + "\n" + method.DeclaringType + "." + method.Name + "()";
        }
        return message;
    }
}
