/*
 * Keeps the catalogue of cannons behind a singleton, in a static list (asset order, for index
 * access) and a dictionary by id that hold the same CannonInfo objects. Load reads the saved array
 * and falls back to Reset when save data is missing or fails to read. It then calls Init, which
 * rebuilds the list from the bundled JSON. Init reuses objects by id, so saved unlock and use
 * counts survive, while layout fields always come from the asset. The other methods count cannons,
 * draw random locked or unlocked ones, and record uses of the active cannon chosen in Settings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Newtonsoft.Json.Linq;
using JsonFx.Json;

namespace JalneRen
{
    public class CannonData
    {
        private static List<CannonInfo> _cannons = new List<CannonInfo>();
        private static Dictionary<string, CannonInfo> _cannonsById = new Dictionary<string, CannonInfo>();

        /// <summary>
        /// Used both as the save key and as the top-level key in the bundled JSON.
        /// </summary>
        private const string _keyCannonData = "Cannons";

        static CannonData _instance;

        public static CannonData instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CannonData();
                }

                return _instance;
            }
        }

        public void Load()
        {
            SavedData savedData = SavedData.Load(_keyCannonData);
            if (savedData != null)
            {
                // Load
                try
                {
                    // Any failure here is caught below, logged, and answered with a full Reset.
                    // That includes a duplicate cannonId, which makes Dictionary.Add throw.
                    CannonInfo[] cannons = JsonReader.Deserialize<CannonInfo[]>(savedData.decryptedData);
			        foreach (CannonInfo cannon in cannons)
			        {
			        	_cannons.Add(cannon);
			        	_cannonsById.Add(cannon.cannonId, cannon);
			        }
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                    Reset();
                }
            }
            else
            {
                Reset();
            }
            // Runs even after a good load. Saved cannons that are not in the asset stay in the
            // dictionary but leave the list.
            Init();
        }

        public void Save()
        {
            SavedData.Save(_cannons, _keyCannonData);
        }

        /// <summary>
        /// Wipes all progress: both collections are emptied, the save key is deleted, fresh entries
        /// are built from the asset with only "Default" unlocked, and they are saved at once.
        /// </summary>
        public void Reset()
        {
            _cannons.Clear();
            _cannonsById.Clear();
            PlayerPrefs.DeleteKey(_keyCannonData);
            _instance.Init();
            this.Save();
        }

        /// <summary>
        /// Reuses the object already stored under the id, so loaded state is kept. Each call
        /// appends to the list, which is why Init clears the list first.
        /// </summary>
        private void AddCannonInfo(string cannonId, 
                                   string cannonElement, string wheelElement, bool rotateWheels,
                                   float shadowWidth, float cannonY,
                                   float wheelLeftX, float wheelRightX, float wheelsY)
        {
            CannonInfo cannonInfo = null;
            
            if (_cannonsById.ContainsKey(cannonId))
            {
                cannonInfo = _cannonsById[cannonId];
            }
            else
            {
                cannonInfo = new CannonInfo();
                _cannonsById.Add(cannonId, cannonInfo);
            }

            _cannons.Add(cannonInfo);

            cannonInfo.cannonId = cannonId;
            cannonInfo.cannonElement = cannonElement;
            cannonInfo.wheelElement = wheelElement;
            cannonInfo.rotateWheels = rotateWheels;
            cannonInfo.shadowWidth = shadowWidth;
            cannonInfo.cannonY = cannonY;
            cannonInfo.wheelLeftX = wheelLeftX;
            cannonInfo.wheelRightX = wheelRightX;

            cannonInfo.wheelsY = wheelsY;

            // "Default" is always unlocked, whatever the save says.
            if (cannonInfo.cannonId.Equals("Default"))
            {
                cannonInfo.unlocked = true;
            }
        }

        public void Init()
        {
            _cannons.Clear();

        	// Each entry under "Cannons" maps an id to an object whose values are all strings.
        	// Numbers are parsed with the invariant culture, so "1.5" reads the same on every
        	// locale, and rotateWheels is on only for the exact string "true".
        	TextAsset asset = (TextAsset)Resources.Load("Data/Cannons", typeof(TextAsset));
        	var dict = asset.text.dictionaryFromJson();
        	var cannonsDictionary = (Dictionary<string, object>)dict[_keyCannonData];
        	foreach (KeyValuePair<string, object> pair in cannonsDictionary)
        	{
        		var cannonId = pair.Key; 
                
        		var data = (System.Collections.IDictionary)pair.Value;
        		var cannonElement = (string)data["cannonElement"];
                var wheelElement = (string)data["wheelElement"];
                var rotateWheels = (string)data["rotateWheels"];

                var shadowWidth = float.Parse((string)data["shadowWidth"], CultureInfo.InvariantCulture);
                var cannonY = float.Parse((string)data["cannonY"], CultureInfo.InvariantCulture);
                var wheelLeftX = float.Parse((string)data["wheelLeftX"], CultureInfo.InvariantCulture);
                var wheelRightX = float.Parse((string)data["wheelRightX"], CultureInfo.InvariantCulture);
                var wheelsY = float.Parse((string)data["wheelsY"], CultureInfo.InvariantCulture);

        		this.AddCannonInfo(cannonId, 
                                   cannonElement, wheelElement, rotateWheels == "true", 
                                   shadowWidth, cannonY,
                                   wheelLeftX, wheelRightX, wheelsY);
        	}

        	Resources.UnloadAsset(asset);
        }

        /// <summary>
        /// Returns null past the end; a negative index is not checked, and the list indexer throws.
        /// </summary>
        public CannonInfo GetCannonInfo(int idx)
        {
            if (idx < _cannons.Count)
            {
                return _cannons[idx];
            }
            else
            {
                return null;
            }
        }

        public CannonInfo GetCannonInfo(string cannonId)
        {
            if (_cannonsById.ContainsKey(cannonId))
            {
                return _cannonsById[cannonId];
            }
            else
            {
                return null;
            }
        }

        public int GetCannonCount()
        {
            return _cannons.Count;
        }

        /// <summary>
        /// A null or empty setting becomes "Default", and that value is written back into Settings.
        /// </summary>
        public string GetActiveCannonId()
        {
            if (Settings.instance.activeCannon == null || Settings.instance.activeCannon.Equals(string.Empty))
            {
                Settings.instance.activeCannon = "Default";
            }
            return Settings.instance.activeCannon;
        }

        public int CountCannonsLeftToUnlock()
        {
            int left = 0;
            for (int i = 0; i < _cannons.Count; ++i)
            {
                if (!_cannons[i].unlocked)
                {
                    left++;
                }
            }
            return left;
        }

        public int CountUnlockedCannons()
        {
            int unlocked = 0;
            for (int i = 0; i < _cannons.Count; ++i)
            {
                if (_cannons[i].unlocked)
                {
                    unlocked++;
                }
            }
            return unlocked;
        }

        /// <summary>
        /// Each unlocked cannon goes into the ShuffleBag with weight 1. If none is unlocked, the
        /// first cannon in the list is the only choice.
        /// </summary>
        public CannonInfo GetRandomUnlockedCannonInfo()
        {
            ShuffleBag<string> bag = new ShuffleBag<string>();
            bool anyUnlocked = false;
            for (int i = 0; i < _cannons.Count; ++i)
            {
                if (_cannons[i].unlocked)
                {
                    bag.Add(_cannons[i].cannonId, 1);
                    anyUnlocked = true;
                }
            }

            if (!anyUnlocked)
            {
                bag.Add(_cannons[0].cannonId, 1);
            }
            return GetCannonInfo(bag.Next());
        }

        /// <summary>
        /// Returns null once every cannon is unlocked.
        /// </summary>
        public CannonInfo GetRandomLockedCannonInfo()
        {
            ShuffleBag<string> bag = new ShuffleBag<string>();
            bool anyLocked = false;
            for (int i = 0; i < _cannons.Count; ++i)
            {
                if (!_cannons[i].unlocked)
                {
                    bag.Add(_cannons[i].cannonId, 1);
                    anyLocked = true;
                }
            }

            if (!anyLocked)
            {
                return null;
            }
            return GetCannonInfo(bag.Next());
        }

        public void UnlockAllCannons()
        {
            for (int i = 0; i < _cannons.Count; ++i)
            {
                _cannons[i].unlocked = true;
            }
            Save();
        }

        /// <summary>
        /// A use is counted only if the active cannon exists and is unlocked, but the data is saved
        /// on every call.
        /// </summary>
        public void IncCurrentCannonUse()
        {
            string curCannonId = GetActiveCannonId();
            CannonInfo cannonInfo = GetCannonInfo(curCannonId);
            if (cannonInfo != null)
            {
                if (cannonInfo.unlocked)
                {
                    cannonInfo.used++;
                }
            }
            _instance.Save();
        }
    }
}
