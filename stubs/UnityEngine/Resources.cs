// Stand-in for the Unity engine: Resources (read from the Resources folder next to the game) and TextAsset.
using System;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text { get; }
		public byte[] bytes { get; }
		public TextAsset(string text, byte[] bytes) { this.text = text; this.bytes = bytes; }
	}

	/// <summary>Load("a/b") reads the first file Resources/a/b.* (by name without extension); missing -> null.</summary>
	public static class Resources
	{
		public static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			string dir = Path.Combine(folder, Path.GetDirectoryName(path) ?? ""), name = Path.GetFileName(path), file = null;
			if (Directory.Exists(dir))
				foreach (string f in Directory.GetFiles(dir))
					if (Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta")) { file = f; break; }
			if (file == null) return null;
			string ext = Path.GetExtension(file).ToLowerInvariant();
			Object result;
			if (type == typeof(Font) || type == typeof(Object) && (ext == ".ttf" || ext == ".otf" || ext == ".fontsettings")) result = new Font(name);
			else if (type == typeof(AudioClip) || type == typeof(Object) && (ext == ".ogg" || ext == ".wav" || ext == ".mp3")) result = new AudioClip { name = name, isReadyToPlay = true };
			else { byte[] b = File.ReadAllBytes(file); result = new TextAsset(System.Text.Encoding.UTF8.GetString(b), b); }
			result.name = name;
			return type.IsInstanceOfType(result) ? result : null;
		}
		/// <summary>
		/// Does nothing; Unity frees the asset's memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
	}
}
