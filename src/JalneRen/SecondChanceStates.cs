/*
 * Four second-chance states, from Closed through Opening and Open to Closing.
 */
namespace JalneRen
{
	public enum SecondChanceStates
	{
		Closed,
		Opening,
		Open,
		Closing
	}
}
