/*
 * Three dialog states, Idle being 0, then Opening and Closing.
 */
namespace JalneRen
{
	public enum DialogStates
	{
		Idle,
		Opening,
		Closing
	}
}
