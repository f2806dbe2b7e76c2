/*
 * Six upgrade button modes, valued 0 to 5 in order.
 */
namespace JalneRen
{
	public enum ButtonUpgradeModes
	{
		Bullet_Frequency,
		Bullet_Power,
		Coins,
		Offline,
		Triple_Coins,
		Buy_Cannon
	}
}
