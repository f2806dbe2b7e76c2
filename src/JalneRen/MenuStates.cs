/*
 * Four menu states, from Closed through Opening and Open to Closing.
 */
namespace JalneRen
{
	public enum MenuStates
	{
		Closed,
		Opening,
		Open,
		Closing
	}
}
