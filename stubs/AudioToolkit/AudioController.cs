// Stand-in for the audio toolkit: categories and items from Resources "Audio/AudioController" (category -> item -> sub-item count); playing a sound is reported to the log.
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class AudioSubItem
{
	public AudioClip Clip;
}

public class AudioCategory
{
	public string name;
	public float volume = 1;
}

public class AudioItem
{
	public string name;
	public AudioCategory category;
	public AudioSubItem[] subItems;
}

// A hidden component so delayed sounds wait for game time.
public class AudioController : MonoBehaviour
{
	static Dictionary<string, AudioCategory> categories;
	static Dictionary<string, AudioItem> items;
	static AudioController runner;
	readonly List<KeyValuePair<float, System.Action>> pending = new List<KeyValuePair<float, System.Action>>();
	float clock;

	static void LoadData()
	{
		if (items != null) return;
		categories = new Dictionary<string, AudioCategory>();
		items = new Dictionary<string, AudioItem>();
		TextAsset data = Resources.Load<TextAsset>("Audio/AudioController");
		if (data == null) return;
		foreach (JProperty c in JObject.Parse(data.text).Properties())
		{
			AudioCategory category = categories[c.Name] = new AudioCategory { name = c.Name };
			foreach (JProperty i in ((JObject)c.Value).Properties())
			{
				AudioItem item = items[i.Name] = new AudioItem { name = i.Name, category = category, subItems = new AudioSubItem[(int)i.Value] };
				// Each sub-item is built with no clip, so Clip stays null, unlike the toolkit,
				// where sub-items carry their configured clips.
				for (int n = 0; n < item.subItems.Length; n++) item.subItems[n] = new AudioSubItem();
			}
		}
	}

	public static AudioItem GetAudioItem(string name)
	{
		LoadData();
		AudioItem item;
		return items.TryGetValue(name, out item) ? item : null;
	}

	public static void SetCategoryVolume(string name, float volume)
	{
		LoadData();
		AudioCategory category;
		if (categories.TryGetValue(name, out category)) category.volume = volume;
	}

	// A sound in a muted category is not heard, so it is not reported.
	public static void Play(string name, float volume = 1, float delay = 0, float pitch = 1)
	{
		if (delay > 0)
		{
			if (runner == null) runner = new GameObject("AudioController").AddComponent<AudioController>();
			runner.pending.Add(new KeyValuePair<float, System.Action>(runner.clock + delay, () => Play(name, volume, 0, pitch)));
			return;
		}
		AudioItem item = GetAudioItem(name);
		if (item == null || item.category.volume * volume <= 0) return;
		HostLog.Write("sound", string.Format(CultureInfo.InvariantCulture, "{0} volume {1} pitch {2}", name, item.category.volume * volume, pitch));
	}

	void Update()
	{
		clock += Time.deltaTime;
		List<KeyValuePair<float, System.Action>> due = pending.FindAll(p => p.Key <= clock);
		pending.RemoveAll(p => p.Key <= clock);
		foreach (KeyValuePair<float, System.Action> p in due) p.Value();
	}
}
