/*
 * Two states, Loading and Game, with values 0 and 1.
 */
namespace JalneRen
{
	public enum BallBlastMainStates
	{
		Loading,
		Game
	}
}
