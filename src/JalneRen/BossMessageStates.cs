/*
 * Four boss message states, from Closed through Opening and Open to Closing.
 */
namespace JalneRen
{
	public enum BossMessageStates
	{
		Closed,
		Opening,
		Open,
		Closing
	}
}
