// Stand-in for the Unity engine: Debug, Application, SystemInfo, QualitySettings, Handheld, RemoteSettings.
namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { HostLog.Write("log", message == null ? "Null" : message.ToString()); }
		/// <summary>
		/// Warnings and errors go through Log here, so they are written under the same source "log"
		/// with no level. Unity keeps them as separate warning and error entries.
		/// </summary>
		public static void LogWarning(object message) { Log(message); }
		public static void LogError(object message) { Log(message); }
	}

	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }

	public static class Application
	{
		public static bool isEditor { get { return false; } }
		public static string productName = "Game";
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static void Quit() { HostLog.Write("log", "Application.Quit"); EngineLoop.QuitRequested = true; }
	}

	public static class SystemInfo { public static string deviceModel { get { return "Stand-in"; } } }

	public static class QualitySettings
	{
		public static int antiAliasing;
		public static int GetQualityLevel() { return 0; }
	}

	public static class Handheld { public static void Vibrate() { HostLog.Write("vibrate", "vibrate"); } }

	/// <summary>No remote service here: every setting is the default given.</summary>
	public static class RemoteSettings
	{
		public static int GetInt(string key, int defaultValue) { return defaultValue; }
		public static float GetFloat(string key, float defaultValue) { return defaultValue; }
		public static bool GetBool(string key, bool defaultValue) { return defaultValue; }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }
}
