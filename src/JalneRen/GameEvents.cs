namespace JalneRen
{
	public class
	GameEvents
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
		nrOfEvents = 8;
	}
}
