/*
 * Holds player progress in one shared object, saved to and loaded from SavedData as JSON under the
 * Stats key. Load replaces the shared object, rolls the daily streak and daily record, clears the
 * session record, and resets game and level scores. Gameplay code updates scores and calls
 * UpdateRecords. All four upgrade kinds are priced from one decaying-multiplier curve whose
 * parameters RemoteSettings can replace, and CheckForFreeUpgrade occasionally makes one of those
 * upgrades free.
 */
using System;
using UnityEngine;
using System.Text;
using JsonFx.Json;

namespace JalneRen
{
	public class Stats
	{
		private const string _key = "Stats";
		
		/// <summary>
		/// Load and Reset swap this object out, so references to an older instance and handlers on
		/// its StatsUpdated event are left behind.
		/// </summary>
		private static Stats _instance = new Stats();

		public delegate void StatsEventHandler();

		public event StatsEventHandler StatsUpdated;

		public int gamesPlayed;
		
		public DateTime lastPlayedDate;
		
		public bool skipNextSessionReset;

		public int mostRecentScore
		{
			get
			{
				// Returns 0 until a score is recorded. Once the buffer is full the index stays at
				// 12 and this reads the last slot.
				if (recentScoreIdx > 0)
				{
					return recentScores[recentScoreIdx - 1];
				}

				return 0;
			}
		}

		public static Stats instance
		{
			get { return _instance; }
		}

		// Statistics tracked.

		// Scores.
		public long scoreLevel;
		public long scoreGame;
		public long scoreLast;
		public long scorePrevious;
		public long scoreRecord;
		public long scoreRecordPrevious;
		public long scoreSessionRecord;
		public long scoreSessionRecordPrevious;
		public long scoreDailyRecord;
		public long scoreDailyRecordPrevious;

		public long ballsBlastedTotal;
		
		// Upgrades.
		public int bulletFrequencyUpgradesBought;
		public int bulletPowerUpgradesBought;
		public int offlineUpgradesBought;

		/// <summary>
		/// Reads the shared instance rather than this object, so three power upgrades give 130.
		/// </summary>
		public int bulletPowerUpgradesPercentage
		{
			get { return 100 + (instance.bulletPowerUpgradesBought * 10); }
		}
		
		// Coins.
		public int coinsCollectedTotal;
		public int coinsCollectedGame;
		public int coinUpgradesBought;
		public long coinsBalance;
		
		public int coinsUpgradesPercentage
		{
			get { return 100 + (instance.coinUpgradesBought * 10); }
		}

		public long heartsBalance;
		public long heartsBoughtTotal;
		public int recentScoreIdx;

		/// <summary>
		/// Holds the last twelve scores, oldest first, which UpdateRecords fills and then shifts.
		/// </summary>
		public int[] recentScores = new int[12];

		public int bulletsPerSecond
		{
			get { return instance.bulletFrequencyUpgradesBought + Core.initialFireFrequency; }
		}

		public int currentLevel = 1;

		public int ballsNeededInCurrentLevel;
		
		public int ballsPoppedInCurrentLevel;
		
		public int bossPowerInCurrentLevel;

		public int bossPowerHitsInCurrentLevel;
		
		public int bulletFrequencyUpgradesBoughtAtLevelStart;

		public int bulletPowerUpgradesBoughtAtLevelStart;

		public int consecutiveDays = 1;
		
		public int consecutiveDaysRecord;
		
		public int nrOfUsedThemes;

		// Price curves
		// Normal Upgrades
		public static int defaultStartPrice = 5;
		/// <summary>
		/// The static defaults can be changed, but instance fields copy them only at construction,
		/// so a later change affects only new Stats objects.
		/// </summary>
		public int startPrice = defaultStartPrice;
		
		public static float defaultMultiplierStart = 1.2f;
		public float multiplierStart = defaultMultiplierStart;

		public static float defaultMultiplierEnd = 1.08f;
		public float multiplierEnd = defaultMultiplierEnd;
		
		public static float defaultMultiplierDecl = 0.01f;
		public float multiplierDecl = defaultMultiplierDecl;

		// Offline Upgrades
		public static int defaultMaxOfflinePayoutMinutes = 180;
		public int maxOfflinePayoutMinutes = defaultMaxOfflinePayoutMinutes;
		
		public static int defaultCoinsPerHour = 175;
		public int baseCoinsPerHour = defaultCoinsPerHour;

		public static float defaultCoinMultiplier = 1f;
		public float coinMultiplier = defaultCoinMultiplier;

		public static float defaultCoinMultiplierTime = 12f;
		public float coinMultiplierTime = defaultCoinMultiplierTime;
		
		public static bool defaultEnableExtraLivesForAll = false;
		public bool enableExtraLivesForAll = defaultEnableExtraLivesForAll;

		/// <summary>
		/// Nothing in this class increases it. CheckForFreeUpgrade compares it with
		/// maxPlayTimeWithNoFreeUpgrade and zeroes it when an offer is made.
		/// </summary>
		public float playTimeWithNoFreeUpgrade;
        public float maxPlayTimeWithNoFreeUpgrade = 300f;

		public int currentFreeUpgradeAvailable;// 0 = no upgrade, 1 = stars, 2 = power, 3 = coins, 4 = offline
		
		public bool levelModeEnabed;

		public void Load()
		{
			// A missing save or a failed parse falls back to a fresh Stats, so a corrupt save
			// starts progress over.
			SavedData data = SavedData.Load(_key);

			if (data != null)
			{
				try
				{
					var jsonReaderSettings = new JsonReaderSettings();
					jsonReaderSettings.AddTypeConverter(new DateTimeConverter());

					JsonReader jsonReader = new JsonReader(data.decryptedData, jsonReaderSettings);
					_instance = jsonReader.Deserialize<Stats>();
				}
				catch (Exception)
				{
					_instance = new Stats();
				}
			}
			else
			{
				_instance = new Stats();
			}

			// These run after the swap, so the streak, daily record, session record and game and
			// level scores are settled on the loaded data. ResetForNewGame and ResetForNewLevel
			// each save.
			CheckDailyRecordAndConsecutiveDays();
			
			_instance.ResetSessionRecord();
			_instance.ResetForNewGame();
			_instance.ResetForNewLevel();
			
			// If we have played a game, then we should set this so that the current level upgraes are up to date.
			// This is for legacy save games.
			if (_instance.gamesPlayed > 0 && _instance.bulletFrequencyUpgradesBoughtAtLevelStart == 0)
			{
				// Copying the counts makes the start values nonzero once anything was bought, and
				// then this branch stops firing. With nothing bought it repeats on each load and
				// copies zeros.
				_instance.bulletFrequencyUpgradesBoughtAtLevelStart = _instance.bulletFrequencyUpgradesBought;
				_instance.bulletPowerUpgradesBoughtAtLevelStart = _instance.bulletPowerUpgradesBought;
				_instance.Save();
			}
		}

		/// <summary>
		/// Pulls every tuning value from RemoteSettings, with the static defaults as fallbacks,
		/// then saves and raises StatsUpdated. Extra lives are only switched on here, never off.
		/// </summary>
		private void HandleRemoteUpdate()
		{
			_instance.startPrice = RemoteSettings.GetInt("startPrice", defaultStartPrice);
			_instance.multiplierStart = RemoteSettings.GetFloat("multiplierStart", defaultMultiplierStart);
			_instance.multiplierEnd = RemoteSettings.GetFloat("multiplierEnd", defaultMultiplierEnd);
			_instance.multiplierDecl = RemoteSettings.GetFloat("multiplierDecl", defaultMultiplierDecl);

			_instance.maxOfflinePayoutMinutes = RemoteSettings.GetInt("maxOfflinePayoutMinutes",defaultMaxOfflinePayoutMinutes);
			_instance.baseCoinsPerHour = RemoteSettings.GetInt("baseCoinsPerHour", defaultCoinsPerHour);
			_instance.coinMultiplier = RemoteSettings.GetFloat("coinMultiplier", defaultCoinMultiplier);
			_instance.coinMultiplierTime = RemoteSettings.GetFloat("coinMultiplierTime", defaultCoinMultiplierTime);

			_instance.enableExtraLivesForAll = RemoteSettings.GetBool("enableExtraLivesForAll", defaultEnableExtraLivesForAll);
			if (_instance.enableExtraLivesForAll && !Core.extraLivesEnabled)
			{
				Core.extraLivesEnabled = true;
			}

			_instance.Save();

			if (_instance.StatsUpdated != null)
			{
				_instance.StatsUpdated();
			}
		}

		/// <summary>
		/// Always serializes the shared instance, whichever object it is called on, using the same
		/// DateTimeConverter that Load reads with.
		/// </summary>
		public void Save()
		{
			StringBuilder sb = new StringBuilder();

			var jsonWriterSettings = new JsonWriterSettings();
			jsonWriterSettings.AddTypeConverter(new DateTimeConverter());

			JsonWriter jsonWriter = new JsonWriter(sb, jsonWriterSettings);
			jsonWriter.Write(_instance);

			SavedData.Save(sb.ToString(), _key);			
		}

		/// <summary>
		/// The fresh object is the one written out, because Save serializes the shared instance.
		/// </summary>
		public void Reset()
		{
			_instance = new Stats();
			Save();
		}

		/// <summary>
		/// Copies the last and record scores into their Previous fields before a game. Zeros are
		/// skipped so that an existing previous value is not blanked.
		/// </summary>
		public void ResetForNewGame()
		{
			scoreGame = 0;
			coinsCollectedGame = 0;

			if (scoreLast > 0)
			{
				scorePrevious = scoreLast;
			}
			
			if (scoreRecord > 0)
			{
				scoreRecordPrevious = scoreRecord;
			}

			if (scoreSessionRecord > 0)
			{
				scoreSessionRecordPrevious = scoreSessionRecord;
			}

			if (scoreDailyRecord > 0)
			{
				scoreDailyRecordPrevious = scoreDailyRecord;
			}
			
			CheckDailyRecordAndConsecutiveDays();
			
			ballsPoppedInCurrentLevel = 0;
			
			instance.Save();
		}
		
		// Reset score on level start.
		public void ResetForNewLevel()
		{
			scoreLevel = 0;

			CheckDailyRecordAndConsecutiveDays();
			
			ballsPoppedInCurrentLevel = 0;

			instance.Save();
		}

		public void ResetSessionRecord()
		{
			// The flag is read and cleared on the object this is called on, but the records
			// cleared belong to the shared instance.
			if (!skipNextSessionReset)
			{
				_instance.scoreSessionRecord = 0;
				_instance.scoreSessionRecordPrevious = 0;
			}

			skipNextSessionReset = false;
		}
		
		public void CheckDailyRecordAndConsecutiveDays()
		{
			// Check for consecutive days
			// First get the current date.
			DateTime now = DateTime.Today;

			// Both dates are midnights, so Days is a whole count. Yesterday gives 1 and extends
			// the streak, and today gives 0. Any gap, a first run with the default date, or a
			// clock set back resets the streak to 1.
			int diff = (now - _instance.lastPlayedDate).Days;
			switch (diff)
			{
				// Today is one day after the last played date, so we increment
				// the consecutive days count.
				case 1:
					_instance.consecutiveDays++;
					break;
				// Today is the same date as the last played day, so we don't
				// need to do anything.
				case 0:
					break;
				// Days are not consecutive, so we reset the count.
				default:
					_instance.consecutiveDays = 1;
					break;
			}

			// Next check for consecutive days record.
			if (_instance.consecutiveDays > _instance.consecutiveDaysRecord)
			{
				_instance.consecutiveDaysRecord = _instance.consecutiveDays;
			}

			// Finally we need to check for daily records.
			// If the dates differ, then higher scores are considered daily records
			// again.
			if (now.Date != _instance.lastPlayedDate)
			{
				// Only the daily records reset on a new date; the overall and session records are
				// kept.
				_instance.scoreDailyRecord = 0;
				_instance.scoreDailyRecordPrevious = 0;
			}
			
			// Commit the new date to our lastPlayedDate field!
			_instance.lastPlayedDate = now;
		}

		/// <summary>
		/// Records come from scoreLast, which callers must set first. This method does not save.
		/// </summary>
		public void UpdateRecords()
		{
			if (scoreLast > scoreRecord)
			{
				scoreRecord = scoreLast;
			}
			
		
			if (scoreLast > scoreDailyRecord)
			{
				scoreDailyRecord = scoreLast;
			}

			if (scoreLast > scoreSessionRecord)
			{
				scoreSessionRecord = scoreLast;
			}

			// Once twelve scores are stored, each new one shifts the rest left and drops the
			// oldest. Scores are cast to int.
			if (recentScoreIdx >= recentScores.Length)
			{
				for (int i = 0; i < recentScores.Length - 1; i++)
				{
					recentScores[i] = recentScores[i+1];
				}

				recentScores[recentScores.Length - 1] = (int) scoreLast;
			}
			else
			{
				recentScores[recentScoreIdx++] = (int) scoreLast;
			}
		}
	
		// Calculates a price based on a decreasing multiplier per upgrade bought.
		private long CalcPrice(long startPrice, float multiplierStart, float multiplierEnd, float multiplierDecl, int upgradesBought)
		{
			// The first and second upgrades cost 1 and 3. From two bought, startPrice is
			// multiplied once per upgrade by a factor that starts at multiplierStart and falls by
			// multiplierDecl down to multiplierEnd, and the result is truncated. With the
			// defaults, 2 bought gives 5 × 1.2 × 1.19 = 7.14, so 7, and 3 bought gives 8. The
			// factor reaches 1.08 at the thirteenth step.
			switch (upgradesBought)
			{
				case 0:
					return 1;
				case 1:
					return 3;
				default:
				{
					double price = startPrice;
					float currMultiplier = multiplierStart;
					for (int i = 0; i < upgradesBought; i++)
					{
						price *= currMultiplier;
						currMultiplier -= multiplierDecl;
						currMultiplier = Mathf.Max(currMultiplier, multiplierEnd);
					}

					return (long) price;
				}
			}
		}

		public long CalcCurrentBulletFrequencyPrice()
		{
			// An upgrade currently offered as free costs 0, and the curve is skipped.
			if (currentFreeUpgradeAvailable == (int) FreeUpgrade.BULLET_FREQUENCY) return 0;
			
			return CalcPrice(startPrice, multiplierStart, multiplierEnd, multiplierDecl, bulletFrequencyUpgradesBought);
		}

		public long CalcCurrentBulletPowerPrice()
		{
			if (currentFreeUpgradeAvailable == (int) FreeUpgrade.BULLET_POWER) return 0;

			return CalcPrice(startPrice, multiplierStart, multiplierEnd, multiplierDecl, bulletPowerUpgradesBought);
		}

		public long CalcCurrentCoinUpgradePrice()
		{
			if (currentFreeUpgradeAvailable == (int) FreeUpgrade.COINS) return 0;

			return CalcPrice(startPrice, multiplierStart, multiplierEnd, multiplierDecl, coinUpgradesBought);
		}

		public long CalcCurrentOfflineUpgradePrice()
		{
			if (currentFreeUpgradeAvailable == (int) FreeUpgrade.OFFLINE) return 0;

			return CalcPrice(startPrice, multiplierStart, multiplierEnd, multiplierDecl, offlineUpgradesBought);
		}
		
		/// <summary>
		/// The price is 50, doubled for each unlocked cannon beyond the first and capped at 10000.
		/// Three unlocked cost 200, and nine would cost 12800, so 10000.
		/// </summary>
		public long CalcCurrentCannonPrice()
		{
			long price = 50;

			for (int i = 0; i < CannonData.instance.CountUnlockedCannons() - 1; i++)
			{
				price *= 2;
			}

			return Math.Min(price, 10000);
		}

		/// <summary>
		/// Premium players never get offers. With none pending, an offer appears once play time
		/// reaches the current limit and a rewarded video is available. A pending offer is
		/// withdrawn when videos stop being available.
		/// </summary>
		public void CheckForFreeUpgrade()
		{
			if (VoodooSauce.IsPremium())
			{
				currentFreeUpgradeAvailable = (int)FreeUpgrade.NONE;
				return;
			}

			if (currentFreeUpgradeAvailable == (int) FreeUpgrade.NONE)
			{
				if (playTimeWithNoFreeUpgrade >= maxPlayTimeWithNoFreeUpgrade && VoodooSauce.IsRewardedVideoAvailable())
				{
					if (instance.bulletFrequencyUpgradesBought >= Core.maxBulletFrequencyUpgrades)
					{
						// Starting the pick at 2 keeps code 1, which the field comment lists as
						// stars, out of the pick once bullet frequency upgrades reach their
						// maximum.
						currentFreeUpgradeAvailable = 2 + NMRandom.Int(3);
					}
					else
					{
						currentFreeUpgradeAvailable = 1 + NMRandom.Int(4);
					}

					playTimeWithNoFreeUpgrade = 0;

					// Duration based on total upgrades.
					var addition = (bulletFrequencyUpgradesBought + bulletPowerUpgradesBought + coinUpgradesBought + offlineUpgradesBought) * 2;
					// The next wait is random between 180 s and 180 plus 2 s per upgrade bought,
					// capped at 1800 s. For example, 20 upgrades give a wait of 180 to 220 s.
					float maxDuration = 180 + addition;
					maxDuration = Mathf.Min (maxDuration, 1800f);// Max of 1800s (30m)

					maxPlayTimeWithNoFreeUpgrade = NMRandom.Range(180f, maxDuration);
				}
				
			}
			else if (!VoodooSauce.IsRewardedVideoAvailable())
			{
				currentFreeUpgradeAvailable = (int) FreeUpgrade.NONE;
			}
		}

		public bool IsBossLevel()
		{
			// Levels 5, 10, 15 and so on are boss levels when bosses are enabled.
			return Core.bossesEnabled && _instance.currentLevel % 5 == 0;
		}
	}
}
