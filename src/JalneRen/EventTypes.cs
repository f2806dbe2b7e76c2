/*
 * Event codes are int constants 0 to 13; nrOfEvents and MAX both equal 14, the number of codes.
 */
namespace JalneRen
{
	public class
	EventTypes
	{
		public const int
		Touch = 0,
		Done = 1,
		GameOver = 2,
		Second_Chance = 3,
		Declined = 4,
		Reward = 5,
		Error = 6,
		Pause = 7,
		Continue = 8,
		CannonDestroyed = 9,
		SecondChanceRequested = 10,
		SecondChanceDeclined = 11,
		SecondChanceFailed = 12,
		SecondChanceSuccessfull = 13,
		nrOfEvents = 14,
		MAX = nrOfEvents;
	}
}
