/*
 * Level results: Unknown is 0, Won is 1 and Lost is 2.
 */
namespace JalneRen
{
	public enum LevelResult
	{
		Unknown,
		Won,
		Lost
	}
}
