using Xunit;

public class JobStartTests
{
	[Fact]
	public void StartShowsTheMenu()
	{
		GameHost host = new GameHost();
		string output = host.Run("screen; quit");
		Assert.Contains("Cannons/Default/Cannon", output);
		Assert.DoesNotContain("[exception]", output);
	}
}
