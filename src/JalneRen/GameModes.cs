/*
 * Three game modes: Normal, Easy and Levels, valued 0 to 2.
 */
namespace JalneRen
{
	public enum GameModes
	{
		Normal,
		Easy,
		Levels
	}
}
