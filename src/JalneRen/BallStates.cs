/*
 * Three ball states: Appearing, Normal and Obsolete, valued 0 to 2.
 */
namespace JalneRen
{
	public enum BallStates
	{
		Appearing,
		Normal,
		Obsolete
	}
}
