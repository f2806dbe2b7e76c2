/*
 * Holds the theme list in two static collections that share the same ThemeInfo objects: a list
 * whose order gives index lookups and the default theme at index 0, and a map by theme id. Load
 * restores saved per-theme state and then Init reloads the bundled definitions on top of it, so
 * saved unlock and use flags survive while the definition fields always come from the bundled
 * data. The query methods read this shared state, while the unlock and use methods change it and
 * save it straight away.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using JsonFx.Json;
using UnityEngine.SceneManagement;

namespace JalneRen
{
	public class ThemeData
	{
		private const string _keyThemeData = "Themes";

		/// <summary>
		/// Created on first access; the theme collections are static, so every instance reads and
		/// writes the same data.
		/// </summary>
		private static ThemeData _instance = null;
		public static ThemeData instance {
			get {
				if (_instance == null) {
					_instance = new ThemeData();
				}
				return _instance;
			}
		}

		private static List<ThemeInfo> _themes = new List<ThemeInfo>();
		private static Dictionary<string, ThemeInfo> _themesById = new Dictionary<string, ThemeInfo>();

		public ThemeData() {
		}

		/// <summary>
		/// Load must run before the lookups, since only it and Reset fill the collections.
		/// </summary>
		public void Load() {
			SavedData data = SavedData.Load(_keyThemeData);
			if (data!=null) {
				try {
					// A duplicate themeId in the saved data makes the dictionary Add throw, which
					// also ends in Reset.
					ThemeInfo[] themeCollection = JsonReader.Deserialize<ThemeInfo[]>(data.decryptedData);
					foreach (ThemeInfo info in themeCollection) {
						_themes.Add(info);
						_themesById.Add(info.themeId, info);
					}
				}
				catch(Exception e) {
					Debug.Log(e);
					// Reset discards every saved flag, so a corrupt save means all themes start
					// locked again except the one forced open in AddThemeInfo.
					this.Reset();
				}
			}
			else {
				this.Reset();
			}
			// Init clears only the list, so restored objects are found again by id and keep their
			// state while their definition fields are refreshed.
			this.Init();
		}

		public void Save() {
			SavedData.Save(_themes, _keyThemeData);
		}

		public void Reset() {
			_themes.Clear();
			_themesById.Clear();
			PlayerPrefs.DeleteKey(_keyThemeData);
			// Goes through the static instance, so it relies on that instance having been created;
			// Load then calls Init again, which is harmless because existing entries are reused by
			// id.
			_instance.Init();
			this.Save();
		}

		private void AddThemeInfo(string themeId, string textId, string unlockStat, int unlockValue, string backgroundTopElement, string backgroundBottomElement, string backgroundTileElement, string backgroundStretchedElement, string cloudElement, string ballElement, string ballHighlightElement, float ballTextOffsetY, float backgroundOffsetY) {
			ThemeInfo info = null;
			// Reusing the object already stored under this id is what carries saved unlocked,
			// selected and used values through Init.
			if (_themesById.ContainsKey(themeId)) {
				info = _themesById[themeId];
			}
			else {
				info = new ThemeInfo();
				_themesById.Add(themeId, info);
			}
			_themes.Add(info);
			info.themeId = themeId;
			info.textId = textId;
			info.unlockStat = unlockStat;
			info.unlockValue = unlockValue;
			info.backgroundTopElement = backgroundTopElement;
			info.backgroundBottomElement = backgroundBottomElement;
			info.backgroundTileElement = backgroundTileElement;
			info.backgroundStretchedElement = backgroundStretchedElement;
			info.cloudElement = cloudElement;
			info.ballElement = ballElement;
			info.ballHighlightElement = ballHighlightElement;
			info.ballTextOffsetY = ballTextOffsetY;
			info.backgroundOffsetY = backgroundOffsetY;
			// Egypt is always forced unlocked and selected, so at least one theme is usable even
			// after a Reset.
			if (info.themeId.Equals("Egypt")) {
				info.unlocked = true;
				info.selected = true;
				info.unlockAnimationDone = true;
			}
		}

		public void Init() {
			_themes.Clear();

			TextAsset data = (TextAsset)Resources.Load("Data/Themes", typeof(TextAsset));

			Dictionary<string, object> dic = MiniJsonExtensions.dictionaryFromJson(data.text);
			Dictionary<string, object> themes = (Dictionary<string, object>)dic[_keyThemeData];
			foreach(KeyValuePair<string, object> kp in themes) {
				string themeId = kp.Key;
				System.Collections.IDictionary values = (System.Collections.IDictionary)kp.Value;
				
				string textId = (string)values["text"];
				string unlockStat = (string)values["stat"];
				// Numeric fields are stored as strings and parsed here; a missing key or
				// unparsable text throws and stops the load.
				int unlockValue = int.Parse((string)values["value"]);
				string backgroundTopElement = (string)values["backgroundTopElement"];
				string backgroundBottomElement = (string)values["backgroundBottomElement"];
				string backgroundTileElement = (string)values["backgroundTileElement"];
				string backgroundStretchedElement = (string)values["backgroundStretchedElement"];
				string cloudElement = (string)values["cloudElement"];
				string ballElement = (string)values["ballElement"];
				string ballHighlightElement = (string)values["ballHighlightElement"];
				float ballTextOffsetY = float.Parse((string)values["ballTextOffsetY"], CultureInfo.InvariantCulture);
				float backgroundOffsetY = float.Parse((string)values["backgroundOffsetY"], CultureInfo.InvariantCulture);
				
				this.AddThemeInfo(themeId, textId, unlockStat, unlockValue, backgroundTopElement, backgroundBottomElement, backgroundTileElement, backgroundStretchedElement, cloudElement, ballElement, ballHighlightElement, ballTextOffsetY, backgroundOffsetY);
			}

			Resources.UnloadAsset(data);
		}

		public ThemeInfo GetActiveThemeInfo() {
			string activeThemeId = _instance.GetActiveThemeId();
			// An id with no matching theme falls back to the first theme in list order, which
			// throws if the list is empty.
			if (_themesById.ContainsKey(activeThemeId)) {
				return _themesById[activeThemeId];
			}
			else {
				// default
				return _themes[0];
			}
		}

		public ThemeInfo GetThemeInfo(int idx) {
			// Returns null instead of throwing when the index is past the end of the list.
			if (idx < _themes.Count) {
				return _themes[idx];
			}
			else {
				return null;
			}
		}

		public ThemeInfo GetThemeInfo(string themeId) {
			if (_themesById.ContainsKey(themeId)) {
				return _themesById[themeId];
			}
			else {
				return null;
			}
		}

		public int GetThemeCount() {
			return _themes.Count;
		}
		public string GetActiveThemeId() {
			// Null, empty and "Light" are all replaced by "Egypt", and the replacement is written
			// back to Settings.
			if (Settings.instance.activeTheme == null || Settings.instance.activeTheme.Equals(string.Empty) || Settings.instance.activeTheme.Equals("Light")) {
				Settings.instance.activeTheme = "Egypt";
			}
			return Settings.instance.activeTheme;
		}

		public int CountThemesLeftToUnlock() {
			int count = 0;
			foreach (ThemeInfo info in _themes) {
				if (!info.unlocked) {
					count++;
				}
			}
			return count;
		}

		public int CountUnlockedThemes() {
			int count = 0;
			foreach (ThemeInfo info in _themes) {
				if (info.unlocked) {
					count++;
				}
			}
			return count;
		}

		public ThemeInfo GetRandomUnlockedThemeInfo() {
			ShuffleBag<string> bag = new ShuffleBag<string>();
			bool hasUnlocked = false;
			foreach (ThemeInfo info in _themes) {
				// A theme that is unlocked, has shown its unlock animation and was never used wins
				// at once, before any random pick.
				if (info.unlocked && info.unlockAnimationDone && info.used==0) {
					return info;
				}
				else if (info.unlocked) {
					bag.Add(info.themeId, 1);
					hasUnlocked = true;
				}
			}
			// With no unlocked themes the bag holds only the first theme, so Next always has
			// something to return.
			if (!hasUnlocked) {
				bag.Add(_themes[0].themeId, 1);
			}
			return GetThemeInfo(bag.Next());
		}

		public void UnlockAllThemes() {
			foreach (ThemeInfo info in _themes) {
				info.unlocked = true;
				// Marking the animation as done means themes opened this way never show up in
				// FindFirstUnlockedButUnAnimatedTheme.
				info.unlockAnimationDone = true;
			}
			Save();
		}

		public void IncCurrentThemeUse() {
			string id = this.GetActiveThemeId();
			ThemeInfo info = this.GetThemeInfo(id);
			// Uses are counted only for unlocked themes, but the save happens either way.
			if (info!=null && info.unlocked) {
				info.used++;
			}
			_instance.Save();
		}

		public void UpdateUsedThemes() {
			int nrUsed = 0;
			foreach (ThemeInfo info in _themes) {
				if (info.unlocked && info.used > 0) {
					nrUsed++;
				}
			}
			Stats.instance.nrOfUsedThemes = nrUsed;
			Stats.instance.Save();
		}

		public void CheckForThemesToUnlock() {
			foreach (ThemeInfo info in _themes) {
				if (info.unlocked == false) {
					long val = info.GetCurrentValue();
					// The target is inclusive: with unlockValue 100, a current value of 100
					// unlocks the theme. unlockAnimationDone stays false, so the theme is then
					// found by FindFirstUnlockedButUnAnimatedTheme.
					if (val >= info.unlockValue) {
						info.unlocked = true;
					}
				}
			}
			_instance.Save();
		}

		public bool HasUnselectedUnlockedThemes() {
			foreach (ThemeInfo info in _themes) {
				// A theme counts only if it is unlocked, not selected and has never been used.
				if (info.unlocked && !info.selected && info.used<=0) {
					return true;
				}
			}
			return false;
		}

		public ThemeInfo FindFirstUnlockedButUnAnimatedTheme() {
			foreach (ThemeInfo info in _themes) {
				if (info.unlocked && !info.unlockAnimationDone) {
					return info;
				}
			}
			return null;
		}
	}
}
