/*
 * Three dialog modes: Fullscreen, FixedSize and Scrolling, valued 0 to 2.
 */
namespace JalneRen
{
	public enum DialogModes
	{
		Fullscreen,
		FixedSize,
		Scrolling
	}
}
