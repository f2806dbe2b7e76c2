/*
 * One quality level, High, which is also the default value 0.
 */
namespace JalneRen
{
	public enum QualityLevel
	{
		High
	}
}
