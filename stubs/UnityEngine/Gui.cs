// Stand-in for the Unity engine: the immediate-mode GUI (nothing is drawn; the engine loop presses buttons by label).
namespace UnityEngine
{
	public sealed class GUILayoutOption { internal readonly float value; internal GUILayoutOption(float value) { this.value = value; } }

	public static class GUI
	{
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
		public static void EndScrollView() { }
	}

	public static class GUILayout
	{
		internal static string pressed;
		/// <summary>True once, on the OnGUI pass after EngineLoop.PressGuiButton(text).</summary>
		public static bool Button(string text, params GUILayoutOption[] options) { if (pressed != text) return false; pressed = null; return true; }
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static string TextField(string text, params GUILayoutOption[] options) { return text; }
		public static string TextField(string text, int maxLength, params GUILayoutOption[] options) { return text; }
		public static void Space(float pixels) { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption(maxWidth); }
	}
}
