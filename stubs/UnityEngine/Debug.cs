// Stand-in for the Unity engine (UnityEngine): the log. Each line goes to the console and to the log callback
// registered with Application.RegisterLogCallback.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		[ThreadStatic] static bool _inCallback;

		/// <summary>A release build on a device.</summary>
		public static bool isDebugBuild { get { return false; } }

		/// <summary>
		/// Plain messages reach the log callback with an empty stack trace here, while Unity passes
		/// their stack trace as it does for warnings.
		/// </summary>
		public static void Log(object message) { Write(LogType.Log, Text(message), ""); }
		/// <summary>
		/// The context is ignored, whereas Unity uses it to highlight the object in the editor.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Write(LogType.Warning, Text(message), Trace()); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Write(LogType.Error, Text(message), Trace()); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
		}
		public static void LogException(Exception exception, Object context) { LogException(exception); }

		/// <summary>Editor drawing and pausing: nothing on a device.</summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void Break() { }

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }
		static string Trace() { return new System.Diagnostics.StackTrace(2, true).ToString(); }

		internal static void Write(LogType type, string message, string stackTrace)
		{
			string line = type == LogType.Log ? message : type + ": " + message;
			if (type == LogType.Exception) line += Environment.NewLine + stackTrace;
			Console.Out.WriteLine(line);
			Application.LogCallback callback = Application._logCallback;
			if (callback == null || _inCallback) return;
			_inCallback = true;
			try { callback(message, stackTrace, type); }
			catch (Exception e) { Console.Out.WriteLine("Exception in log callback: " + e); }
			finally { _inCallback = false; }
		}
	}
}
