// Stand-in for the Unity engine: PlayerPrefs kept as a JSON object in a file.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	/// <summary>Read from filePath on first use, written on Save (the host calls Save on quit, as Unity does).</summary>
	public static class PlayerPrefs
	{
		public static string filePath = "PlayerPrefs.json";
		static Dictionary<string, JToken> values;

		static Dictionary<string, JToken> Values
		{
			get
			{
				if (values == null)
					values = File.Exists(filePath) ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(filePath)) ?? new Dictionary<string, JToken>() : new Dictionary<string, JToken>();
				return values;
			}
		}

		static T Get<T>(string key, T defaultValue, JTokenType type) { return Values.TryGetValue(key, out JToken v) && v.Type == type ? v.ToObject<T>() : defaultValue; }
		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue, JTokenType.Integer); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue, JTokenType.Float); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue, JTokenType.String); }
		public static void SetInt(string key, int value) { Values[key] = new JValue(value); }
		public static void SetFloat(string key, float value) { Values[key] = new JValue((double)value); }
		public static void SetString(string key, string value) { Values[key] = new JValue(value); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }
		/// <summary>
		/// Unity keeps prefs in platform storage; here the whole table overwrites the JSON file at
		/// filePath.
		/// </summary>
		public static void Save() { File.WriteAllText(filePath, JsonConvert.SerializeObject(Values, Formatting.Indented)); }
	}
}
