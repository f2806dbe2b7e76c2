/*
 * Two dialog theme modes: Normal is 0 and Unlock is 1.
 */
namespace JalneRen
{
	public enum DialogThemeModes
	{
		Normal,
		Unlock
	}
}
