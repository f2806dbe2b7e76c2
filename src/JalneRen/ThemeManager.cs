using System.Collections.Generic;
using UnityEngine;

namespace JalneRen
{
	// Holds the colours of the active theme (the fields of Theme) and tells the game when they change.
	public class ThemeManager : Theme
	{
		private static ThemeManager _instance;

		public delegate void ThemeEventHandler();

		public event ThemeEventHandler ThemeSwitched;

		private string _currentThemeId;

		// Every theme starts from these colours (RRGGBB or RRGGBBAA) ...
		private const string _basePalette =
			"backgroundColor=9ED8F0 backgroundBottomColor=FFFFFF menuColor=00000040 dialogColor=1E2A38 " +
			"dialogTextColor=FFFFFF bottomBarColor=5A4632 textColor=FFFFFF effectsColor=FFFFFF " +
			"unlockEffectColor=FFD54A headerColor=FFD54A buttonColor=F57C00 buttonRetryColor=43A047 " +
			"buttonTextColor=FFFFFF menuButtonBadgeColor=FFFFFF tapToStartColor=FFFFFF " +
			"gameOverHightLightColor=FFD54A shadowColor=00000040 ballTextColor=FFFFFF bulletColor=FFEB3B " +
			"selectionColor=FFFFFF progressBackColor=00000060 progressFillColor=FFD54A newBadgeColor=E53935 " +
			"ballColor1=E53935 ballColor2=FB8C00 ballColor3=FDD835 ballColor4=43A047 ballColor5=1E88E5";

		// ... and changes the ones listed for it.
		private static Dictionary<string, string> _palettes = new Dictionary<string, string>()
		{
			{ "Egypt", "backgroundColor=F6D58E backgroundBottomColor=E0B36A bottomBarColor=A8743A buttonColor=D9822B dialogColor=5B3A1E" },
			{ "Jungle", "backgroundColor=7CC47F backgroundBottomColor=3E8E41 bottomBarColor=2E5E2A buttonColor=2E7D32 dialogColor=1B3D1E" },
			{ "Moon", "backgroundColor=1A1F3C backgroundBottomColor=B8B8C8 bottomBarColor=5C5C70 buttonColor=5C6BC0 dialogColor=12152B bulletColor=80DEEA" },
			{ "Neon", "backgroundColor=140A2A backgroundBottomColor=FF2FD0 bottomBarColor=2B0F4F buttonColor=D500F9 dialogColor=1A0833 effectsColor=00E5FF textColor=00E5FF" },
			{ "Viking", "backgroundColor=B9D9EA backgroundBottomColor=90B3C6 bottomBarColor=4E6E80 buttonColor=3B6E8F dialogColor=1F3A4A" },
			{ "Village", "backgroundColor=A8E0F5 backgroundBottomColor=8BC34A bottomBarColor=6D4C41 buttonColor=7CB342 dialogColor=33502A" },
			{ "Volcano", "backgroundColor=3A1F1F backgroundBottomColor=5D4037 bottomBarColor=2B1A16 buttonColor=E64A19 dialogColor=2A1410 effectsColor=FF7043" },
			{ "Warzone", "backgroundColor=A1A58A backgroundBottomColor=6B6F4E bottomBarColor=4A4D36 buttonColor=556B2F dialogColor=2E3022" },
			{ "Splatter", "backgroundColor=F2F2F2 backgroundBottomColor=DDDDDD bottomBarColor=9E9E9E buttonColor=7E57C2 dialogColor=2D2340 textColor=3A3A3A" },
		};

		public ThemeManager()
		{
		}

		public static ThemeManager instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new ThemeManager();
				}
				return _instance;
			}
		}

		// ThemeData must be loaded first.
		public void Init()
		{
			SetPalette(ThemeData.instance.GetActiveThemeInfo().themeId);
		}

		// Makes the theme the active one; with force it is applied again even when it already is.
		public void SwitchToTheme(string themeId, bool force = false)
		{
			Settings.instance.activeTheme = themeId;
			// An unknown id ends on the default theme, as ThemeData decides
			string id = ThemeData.instance.GetActiveThemeInfo().themeId;
			Settings.instance.Save();

			if (force || id != _currentThemeId)
			{
				SetPalette(id);
				RefreshTheme();
			}
		}

		// Tells every listener to take the current colours.
		public void RefreshTheme()
		{
			if (ThemeSwitched != null)
			{
				ThemeSwitched();
			}
		}

		private void SetPalette(string themeId)
		{
			_currentThemeId = themeId;
			SetColors(_basePalette);
			if (_palettes.ContainsKey(themeId))
			{
				SetColors(_palettes[themeId]);
			}
		}

		private void SetColors(string palette)
		{
			foreach (string entry in palette.Split(' '))
			{
				string[] pair = entry.Split('=');
				typeof(Theme).GetField(pair[0]).SetValue(this, NMMath.HexToColor(pair[1]));
			}
		}
	}
}
