namespace JalneRen
{
	public enum PowerUpStates
	{
		Appearing,
		Normal,
		Opening,
		Waiting,
		Done
	}
}
