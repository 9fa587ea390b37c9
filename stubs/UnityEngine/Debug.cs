// Stand-in for the Unity engine: Debug, logging to the console (Log to standard output, warnings and errors to standard error).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>Host hook: every message with its level ("Log", "Warning", "Error", "Exception").</summary>
		public static event Action<string, string> Logged;
		/// <summary>Host hook: false keeps the console quiet (Logged still fires).</summary>
		public static bool ToConsole = true;
		public static bool isDebugBuild { get; set; }

		static void Write(string level, string text)
		{
			Logged?.Invoke(level, text);
			if (!ToConsole) return;
			if (level == "Log") Console.Out.WriteLine(text);
			else Console.Error.WriteLine(level + ": " + text);
		}

		public static void Log(object message) => Write("Log", message?.ToString() ?? "Null");
		public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
		public static void LogWarning(object message) => Write("Warning", message?.ToString() ?? "Null");
		public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
		public static void LogError(object message) => Write("Error", message?.ToString() ?? "Null");
		public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
		public static void LogException(Exception exception) => Write("Exception", exception?.ToString());
	}
}
