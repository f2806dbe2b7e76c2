/*
 * Four power-up types: Coins, Freeze, Shield and Split, valued 0 to 3.
 */
namespace JalneRen
{
	public enum PowerUpTypes
	{
		Coins,
		Freeze,
		Shield,
		Split
	}
}
