/*
 * Loads and initialises the game's data and resources at startup through a lazily created
 * singleton. Load runs in a fixed order: settings before the saved language, then atlases and
 * fonts, then stats, offline, theme and cannon data, then device-dependent settings. It ends with
 * a saved-version check that can wipe stats, settings and offline data before the current build
 * number is recorded. The loaded flag is set only after all of this has finished.
 */
using UnityEngine;
using System;

namespace JalneRen
{
	public class Assets
	{
		private const string _key_first_version_played = "First_version_played";
		private const string _key_last_version_played = "Last_version_played";

		private static Assets _instance;
		public static UnityEngine.Font font;
			
		public bool loaded;

		public Assets()
		{
		}
		
		public static Assets instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new Assets();
				}
				return _instance;
			}
		}

		public void Load()
		{				
			// Init the text manager
			TextManager.GetInstance();
		
			Settings.instance.Load();
			// Settings must be loaded first because the saved language comes from them; an empty
			// value keeps whatever TextManager starts with.
			if (!Settings.instance.language.Equals(string.Empty))
			{
				TextManager.GetInstance().LoadLanguage(Settings.instance.language);
			}
				
			// Load required assets
			Futile.atlasManager.LoadAtlas("Atlases/Game");
			Futile.atlasManager.LoadAtlas("Atlases/Backgrounds");
			
			FTextParams textParams = new FTextParams();
			
			Futile.atlasManager.LoadFont("Font_Big", "Font_Big", "Atlases/Font_Big", 0, 0, textParams);
			Futile.atlasManager.LoadFont("Font_Score", "Font_Score", "Atlases/Font_Score", 0, 0, textParams);
			Futile.atlasManager.LoadFont("Font_Small", "Font_Small", "Atlases/Font_Small", 0, 0, textParams);
			Futile.atlasManager.LoadFont("Font_Huge", "Font_Huge", "Atlases/Font_Huge", 0, 0, textParams);

			font = Resources.Load("Fonts/VAG Rounded Bold") as UnityEngine.Font;
			
			// Load stats
			Stats.instance.Load();

			// Init offline manager
			OfflineManager.instance.Load();

			// Load theme data
			ThemeData.instance.Load();
			ThemeManager.instance.Init();

			// Load cannon data
			CannonData.instance.Load();

			// Get the diagonal size in inches
			Debug.Log("DeviceDiagonalSizeInInches: " + DeviceDiagonalSizeInInches());

			// Disable phone vibration on large phones and tablets
			if (Screen.dpi > 0 && DeviceDiagonalSizeInInches() > 6.5f)
			{
				// The dpi check comes first so a zero dpi never reaches the division inside
				// DeviceDiagonalSizeInInches.
				Settings.instance.isVibrationAvailable = false;
			}

			// Make sure sound volumes are up to date
			SoundPlayer.instance.SetVolume("Sound FXs", Settings.instance.soundFxOn ? 1.0f : 0.0f);

			int lastVersionPlayed = 0;
			// A missing key leaves 0, which is below 1, so a first install also takes the reset
			// path below.
			if (PlayerPrefs.HasKey(_key_last_version_played))
			{
				lastVersionPlayed = PlayerPrefs.GetInt(_key_last_version_played);
			}

			// Player used too old game version, start with a clean slate
			if (lastVersionPlayed < 1)
			{
				Debug.Log("Data was saved with an older version, starting with a clean slate.");
				Stats.instance.Reset();
				Stats.instance.Save();
				Settings.instance.Reset();
				Settings.instance.Save();
				OfflineManager.instance.Reset();
			}

			// Written after the check so the next launch compares against this build.
			PlayerPrefs.SetInt(_key_last_version_played, Version.buildNr);

			// The first version is written only once and never overwritten afterwards.
			if (!PlayerPrefs.HasKey(_key_first_version_played))
			{
				PlayerPrefs.SetInt(_key_first_version_played, Version.buildNr);
			}

			PlayerPrefs.Save();

			loaded = true;
		}

		/// <summary>
		/// Converts pixels to inches via dpi and applies Pythagoras; e.g. 1080 by 1920 pixels at
		/// 440 dpi gives about 2.45 and 4.36 inches, a diagonal of about 5.0.
		/// </summary>
		public static float DeviceDiagonalSizeInInches()
		{
			float screenWidth = Screen.width / Screen.dpi;
			float screenHeight = Screen.height / Screen.dpi;
			return Mathf.Sqrt(Mathf.Pow(screenWidth, 2) + Mathf.Pow(screenHeight, 2));
		}
	}
}
