/*
 * Keeps one shared record of when the offline payout was last granted and stores it as JSON under
 * a single storage key. Load replaces the shared instance with the stored one, or with a fresh one
 * if nothing is stored or reading fails, and then flags that a payout is needed. PayoutDone stamps
 * the current time, clears the flag and saves. Save writes the shared instance, not the object it
 * is called on.
 */
using JsonFx.Json;
using System;
using System.Text;
using UnityEngine;

namespace JalneRen
{
    public class OfflineManager
    {
        static OfflineManager _instance;

        const string _key = "Offline";

        public DateTime lastPayoutTime = DateTime.Now;
        public bool payoutNeeded = false;

        public OfflineManager()
        {
            
        }

        public static OfflineManager instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new OfflineManager();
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
                    JsonReaderSettings settings = new JsonReaderSettings();
                    settings.AddTypeConverter(new DateTimeConverter());

                    JsonReader reader = new JsonReader(savedData.decryptedData, settings);
                    // The shared instance is swapped for a new object here, so any reference taken
                    // earlier from instance keeps pointing at the old record.
                    _instance = reader.Deserialize<OfflineManager>();
                }
                catch (Exception exception)
                {
                    Debug.Log(string.Empty + exception);
                    _instance = new OfflineManager();
                }
            }
            else
            {
                _instance = new OfflineManager();
            }

            // This runs after every branch, so each load asks for a payout, even a fresh record
            // whose lastPayoutTime is the current time.
            _instance.payoutNeeded = true;
        }

        public void Save()
        {
            StringBuilder output = new StringBuilder();

            JsonWriterSettings settings = new JsonWriterSettings();
            settings.AddTypeConverter(new DateTimeConverter());

            JsonWriter writer = new JsonWriter(output, settings);
            writer.Write(_instance);

            SavedData.Save(output.ToString(), _key);
        }

        public void Reset()
        {
            _instance = new OfflineManager();
            Save();
        }

        public double GetMinutesSinceLastPayout()
        {
            // Fractional minutes: a last payout 90 seconds ago gives 1.5.
            return (DateTime.Now - lastPayoutTime).TotalMinutes;
        }

        public void PayoutDone()
        {
            instance.lastPayoutTime = DateTime.Now;
            payoutNeeded = false;

            Save();
        }
    }
}
