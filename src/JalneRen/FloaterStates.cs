/*
 * Five floater states valued 0 to 4, ending at Done.
 */
namespace JalneRen
{
	public enum FloaterStates
	{
		Appearing,
		Floating,
		Collecting,
		Disappearing,
		Done
	}
}
