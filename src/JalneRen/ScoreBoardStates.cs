/*
 * Three score board states: Hidden, Game and Game_Over, valued 0 to 2.
 */
namespace JalneRen
{
	public enum ScoreBoardStates
	{
		Hidden,
		Game,
		Game_Over
	}
}
