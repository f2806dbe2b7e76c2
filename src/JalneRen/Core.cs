/*
 * Holds the game's global settings and run-time values as static fields shared across the program:
 * layout measures, touch state, feature switches and firing stats. The three UpdateFireStats
 * methods derive fire rate, power, coin speeds and ball value limits from the upgrade counts in
 * Stats.instance. They differ only in the ball value factor, and in the Levels case in the fire
 * power used for the limits. Nothing recomputes these derived fields on its own, so one of these
 * methods must run again after the upgrade counts change.
 */
using UnityEngine;
using LitJson;

namespace JalneRen{
	public class Core{
		public static float slowmo = 1;

		public static bool recordMode = false;

		public static int cellsWide = 8;
		public static int cellsHigh = 12;
		
		public static float time = 0;
		public static float gameScale = 1;
		public static float gameScaleInv = 1;
		/// <summary>
		/// Read from Futile.screen when Core's static fields are first initialized, so the screen
		/// must exist by then; these values don't follow later screen changes unless they are
		/// reassigned.
		/// </summary>
		public static float gameWidth = Futile.screen.width;
		public static float gameHeight = Futile.screen.height;
		public static float gameHalfWidth = Futile.screen.halfWidth;
		public static float gameHalfHeight = Futile.screen.halfHeight;
		public static float cellWidth;
		public static float cellHeight;
		public static float playAreaWidth;
		public static float playAreaHeight;
		public static float playAreaHalfWidth;
		public static float playAreaHalfHeight;

		public static float baseY;
		public static float verticalScale;

		public static float guiScale = 1;
		public static float guiScaleInv = 1f;
		public static float guiWidth;
		public static float guiHeight;
		public static float guiHalfWidth;
		public static float guiHalfHeight;

		public static float baseDialogWidth;

		public static Vector2 offset = new Vector2();
		public static Vector2 offsetDest = new Vector2();
		public static Vector2 offsetVelocity = new Vector2();
		public static float topY;
		public static float bottomY;
		public static float safeAreaTop;
		public static float safeAreaBottom;

		public static float gravity = -500;
		public static float bulletSpeed = 250;
		public static int initialFireFrequency = 3;
		/// <summary>
		/// Static initializers run in textual order, so initialFireFrequency is already 3 here,
		/// which gives 197.
		/// </summary>
		public static int maxBulletFrequencyUpgrades = 200 - initialFireFrequency;

		public static bool touched = false;
		public static Vector2 touchStart = new Vector2();
		public static Vector2 touchPos = new Vector2();
		public static double touchTime = 0;

		public static float initialFirePower = 1;
		public static float additionalFirePowerPerUpgrade = 0.1f;

		public static float ballAppearSpeed = 1;

		public static GameModes gameMode = GameModes.Normal;

		public static bool secondChanceUsed = false;

		public static float initialCoinSpeed = 1;
		public static float additionalCoinSpeedPerUpgrade = 0.1f;

		public static float initialOfflineCoinsPerHour = 1;
		public static float additionalOfflineCoinsPerUpgrade = 0.1f;

		public static bool usePlainBackground = false;
		public static bool adsDisabledFromSecretPopup = false;
		public static bool useSpecialBullets = false;
		public static bool hideBallNumbers = false;
		public static bool hideFloaters = false;
		public static bool useSingleColorCoins = false;
		public static bool disableCoins = false;

		public static bool spikesEnabled = false;
		public static bool pauseEnabled = false;
		public static bool slowmoEnabled = false;
		public static bool extraLivesEnabled = false;
		public static bool positiveDeath = false;
		public static bool powerUpsEnabled = false;
		public static bool bossesEnabled = false;

		public static float tutorialProgress;

		/// <summary>
		/// X position of the coin pile.
		/// </summary>
		public static float coinCollectX;

		/// <summary>
		/// Y position of the coin pile.
		/// </summary>
		public static float coinCollectY;

		public static FContainer foregroundLayerBackground;
		public static FContainer effectsLayerBack;
		public static FContainer effectsLayerFront;

		public static float fireInterval;

		// Firing values
		public static float bulletsPerSecond;
		public static float firePower;
		public static float firePowerAtStartOfLevel;
		public static int maxBallValue;
		public static int ballRedValue;

		public static float coinSpeed;
		public static float offlineSpeed;

		public static bool frozen;
		public static float frozenTimer;
		public static bool split;
		public static float splitTimer;

		/// <summary>
		/// Example with no upgrades: 3 bullets per second, an interval of 1/3 s, fire power 1,
		/// maxBallValue 5·1·3 = 15, and ballRedValue max(10, 3) = 10.
		/// </summary>
		public static void UpdateFireStatsEasy() {
			bulletsPerSecond = initialFireFrequency + Stats.instance.bulletFrequencyUpgradesBought;
			fireInterval = 1f / bulletsPerSecond;
			// The interval has a floor of 0.05 s, so beyond 20 bullets per second nothing changes;
			// a rate of 25 would give 0.04, which is raised to 0.05.
			fireInterval = Mathf.Max(fireInterval, 0.05f);
			firePower = initialFirePower + Stats.instance.bulletPowerUpgradesBought * additionalFirePowerPerUpgrade;
			coinSpeed = initialCoinSpeed + Stats.instance.coinUpgradesBought * additionalCoinSpeedPerUpgrade;
			offlineSpeed = initialOfflineCoinsPerHour + Stats.instance.offlineUpgradesBought * additionalOfflineCoinsPerUpgrade;
			// The cast truncates: power 1.1 at 3 bullets per second gives 16.5, stored as 16.
			maxBallValue = (int) (5f * firePower * bulletsPerSecond);
			ballRedValue = (int) (1f * firePower * bulletsPerSecond);
			ballRedValue = Mathf.Max(10, ballRedValue);
		}

		/// <summary>
		/// Same as the easy variant except that maxBallValue uses a factor of 6, so with no
		/// upgrades it is 18.
		/// </summary>
		public static void UpdateFireStatsNormal() {
			bulletsPerSecond = initialFireFrequency + Stats.instance.bulletFrequencyUpgradesBought;
			fireInterval = 1f / bulletsPerSecond;
			fireInterval = Mathf.Max(fireInterval, 0.05f);
			firePower = initialFirePower + Stats.instance.bulletPowerUpgradesBought * additionalFirePowerPerUpgrade;
			coinSpeed = initialCoinSpeed + Stats.instance.coinUpgradesBought * additionalCoinSpeedPerUpgrade;
			offlineSpeed = initialOfflineCoinsPerHour + Stats.instance.offlineUpgradesBought * additionalOfflineCoinsPerUpgrade;
			maxBallValue = (int) (6f * firePower * bulletsPerSecond);
			ballRedValue = (int) (1f * firePower * bulletsPerSecond);
			ballRedValue = Mathf.Max(10, ballRedValue);
		}

		/// <summary>
		/// The ball value limits here use the power upgrades held at level start, so buying power
		/// during a level raises firePower but not maxBallValue or ballRedValue.
		/// </summary>
		public static void UpdateFireStatsLevels() {
			bulletsPerSecond = initialFireFrequency + Stats.instance.bulletFrequencyUpgradesBought;
			fireInterval = 1f / bulletsPerSecond;
			fireInterval = Mathf.Max(fireInterval, 0.05f);
			firePower = initialFirePower + Stats.instance.bulletPowerUpgradesBought * additionalFirePowerPerUpgrade;
			coinSpeed = initialCoinSpeed + Stats.instance.coinUpgradesBought * additionalCoinSpeedPerUpgrade;
			offlineSpeed = initialOfflineCoinsPerHour + Stats.instance.offlineUpgradesBought * additionalOfflineCoinsPerUpgrade;
			firePowerAtStartOfLevel = initialFirePower + Stats.instance.bulletPowerUpgradesBoughtAtLevelStart * additionalFirePowerPerUpgrade;
			maxBallValue = (int)(5f * firePowerAtStartOfLevel * bulletsPerSecond);
			ballRedValue = (int)(1f * firePowerAtStartOfLevel * bulletsPerSecond);
			ballRedValue = Mathf.Max(10, ballRedValue);
		}
		
		/// <summary>
		/// Returns 2^(size-1): size 1 gives 1 and size 4 gives 8; any size of 1 or less gives 1,
		/// and sizes above 31 go past the int range.
		/// </summary>
		public static int CalcNrOfContainedBallsForSize(int size) {
			int result = 1;
			for (int i = 1; i < size; ++i) {
				result *= 2;
			}
			return result;
		}
	}
}
