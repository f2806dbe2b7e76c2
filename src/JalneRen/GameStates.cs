/*
 * Integer constants for twelve game states, numbered 0 to 11; nrOfStates and MAX both hold that
 * count.
 */
namespace JalneRen
{
	public class
	GameStates
	{
		public const int
		Payout = 0,
		Idle = 1,
		Waiting = 2,
		Playing = 3,
		Paused = 4,
		SecondChance = 5,
		GameOver = 6,
		Ending = 7,
		FadingOut = 8,
		FadingIn = 9,
		WaitForSecondChance = 10,
		FirstTouch = 11,
		nrOfStates = 12,
		MAX = nrOfStates;
	}
}
