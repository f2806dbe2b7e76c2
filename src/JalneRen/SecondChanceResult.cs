/*
 * Four second-chance results, Unknown being 0, then Watch_Ad, Declined and Extra_Life.
 */
namespace JalneRen
{
	public enum SecondChanceResult
	{
		Unknown,
		Watch_Ad,
		Declined,
		Extra_Life
	}
}
