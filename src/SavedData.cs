// Game data saved as JSON text in PlayerPrefs under a key (stored as plain text).
using System.Text;
using JsonFx.Json;
using UnityEngine;

public class SavedData
{
	// The stored JSON.
	public string decryptedData;

	private SavedData(string json)
	{
		decryptedData = json;
	}

	public static SavedData Load(string key)
	{
		if (!PlayerPrefs.HasKey(key))
		{
			return null;
		}
		return new SavedData(PlayerPrefs.GetString(key));
	}

	// A string is taken as the JSON it already is; anything else is written as JSON first.
	public static void Save(object data, string key)
	{
		string json = data as string;
		if (json == null)
		{
			StringBuilder sb = new StringBuilder();
			new JsonWriter(sb, new JsonWriterSettings()).Write(data);
			json = sb.ToString();
		}
		PlayerPrefs.SetString(key, json);
	}
}
