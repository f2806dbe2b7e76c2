namespace JalneRen
{
	// Values as stored in Stats.currentFreeUpgradeAvailable.
	public enum FreeUpgrade
	{
		NONE = 0,
		BULLET_FREQUENCY = 1,
		BULLET_POWER = 2,
		COINS = 3,
		OFFLINE = 4
	}
}
