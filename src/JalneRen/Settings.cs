/*
 * Holds user preferences as a lazily created singleton, stored as JSON under the Settings key
 * through SavedData. Load and Reset replace the static instance instead of changing the object
 * they are called on, so callers must read Settings.instance again afterwards. Save writes
 * whichever object it is called on.
 */
using UnityEngine;
using System;
using JsonFx.Json;

namespace JalneRen
{
    public class Settings
    {
        private static Settings _instance;

        private const string _key = "Settings";

        public bool remindersOn = false;
        public bool soundFxOn = true;
        public bool musicOn = true;
        public bool vibrationOn = true;

        public QualityLevel qualityLevel = QualityLevel.High;

        public string language = string.Empty;

        public string activeTheme = string.Empty;
        public bool randomizeTheme = true;

        public string activeCannon = string.Empty; /*Cannon else is default*/
        public bool randomizeCannon = true;

        //Extra options
        public bool isVibrationAvailable = true;

        public Settings()
        {

        }

        public static Settings instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Settings();
                }

                return _instance;
            }
        }

        public void Load()
        {
            SavedData savedData = SavedData.Load(_key);

            if (savedData != null)
            {
                try
                {

                    // Replaces the singleton with the stored copy. Any exception while decoding is
                    // logged and defaults are used instead, so Load never leaves _instance null.
                    _instance = JsonReader.Deserialize<Settings>(savedData.decryptedData);
                }
                catch (System.Exception ex)
                {
                    Debug.Log(string.Empty + ex);
                    _instance = new Settings();
                }


            }
            else
            {
                _instance = new Settings();
            }

        }

        public void Save()
        {
            // A reference held from before a Load or Reset is a separate object, and saving
            // through it overwrites the stored data with its values.
            SavedData.Save(this, _key);
        }

        public void Reset()
        {
            // Replaces the singleton with defaults and saves them at once; references to the old
            // object keep the old values.
            _instance = new Settings();
            _instance.Save();
        }
    }
}
