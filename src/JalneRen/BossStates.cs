/*
 * An enum with no members; its only usable value is default 0.
 */
namespace JalneRen
{
	public enum BossStates
	{
	}
}
