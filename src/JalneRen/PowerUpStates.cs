namespace JalneRen
{
	public enum PowerUpStates
	{
		Appearing,
		// The container flies in and takes hits in Appearing; the game's bullet check asks for Normal.
		Normal = Appearing,
		Opening,
		Waiting,
		Done
	}
}
