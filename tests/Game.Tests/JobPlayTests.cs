using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

public class JobPlayTests
{
	/// <summary>A player who holds the lower half and sweeps the cannon left and right; every two seconds the finger
	/// is lifted for a tap on the second chance button (watch a video), which also goes on after a game ends.</summary>
	static string Sweep(double seconds, bool screens)
	{
		StringBuilder s = new StringBuilder();
		for (double t = 0; t < seconds;)
		{
			for (int i = 0; i < 20; i++, t += 0.1)
			{
				double p = t / 4 % 1, x = 150 * (p < 0.5 ? 4 * p - 1 : 3 - 4 * p);
				s.Append(i == 0 ? "down " : "move ").Append((int)x).Append(" -100; wait 0.1; ");
			}
			s.Append(screens ? "up; tap 0 40; screen; " : "up; tap 0 40; ");
		}
		return s.ToString();
	}

	static long Saved(GameHost host, string stat)
	{
		return long.Parse(Regex.Match(host.prefs, stat + @"\\"":(\d+)").Groups[1].Value);
	}

	[Fact]
	public void StartShowsTheMenuAndLoadsProgress()
	{
		GameHost host = new GameHost();
		string first = host.Run("wait 1; screen; " + Sweep(60, false) + "quit");
		Assert.Contains("FSprite Logo", first);
		Assert.Contains("NMLabel \"第1关\"", first);
		Assert.Contains("FSprite Button_Settings", first);
		Assert.Contains("FSprite Button_Theme", first);
		Assert.Contains("FSprite Button_Cannons", first);
		// a new player's upgrade tabs wait below the screen until a game was played with coins
		Assert.DoesNotContain("FSprite Button_Speed", first.Substring(0, first.IndexOf("[ad] OnGameStarted")));

		string again = host.Run("wait 1; screen; wait 2; screen; quit");
		Assert.Contains("FSprite Logo", again);
		Assert.Contains("NMLabel \"第" + Saved(host, "currentLevel") + "关\"", again);
		Assert.Matches("NMLabel \"" + Saved(host, "coinsBalance") + "\" \\(1\\d\\d, 28\\d\\)", again);
		// the best score, beside its crown, takes turns with the level under the logo
		Assert.Matches("FSprite Crown [^\n]*\nFLabel \"" + Saved(host, "scoreRecord").ToString("#,##0") + "\"", again);
		foreach (string tab in new[] { "Button_Speed", "Button_Power", "Button_Coins", "Button_Offline" })
			Assert.Contains("FSprite " + tab, again);
		Assert.DoesNotContain("[exception]", first + again);
	}

	[Fact]
	public void PlayAimsFiresAndPopsBallsForCoinsAndScore()
	{
		GameHost host = new GameHost();
		string output = host.Run("down 120 -100; wait 0.6; screen; " + Sweep(40, true) + "quit");
		Assert.Contains("[ad] OnGameStarted", output);
		Assert.Matches(@"Cannons/Default/Cannon \(1(19|20|21), ", output);
		Assert.Contains("FSprite Bullet", output);
		foreach (string sound in new[] { "Fire", "Thud", "Ball_Hit", "Break", "Coin" })
			Assert.Contains("[sound] " + sound, output);
		Assert.Matches("NMLabel \"[1-9]\\d*\" \\(1\\d\\d, 28\\d\\)", output);
		Assert.Matches("FLabel \"[1-9]\\d*\" \\(0, 290\\)", output);
		Assert.Matches(@"FWipeSprite Blank \(-?\d+, 280\) [1-9]\d*x", output);
		Assert.DoesNotContain("[exception]", output);
	}

	[Fact]
	public void ClearingALevelStartsTheNextOnATapAndSavesIt()
	{
		GameHost host = new GameHost();
		string output = host.Run(Sweep(360, false) + "quit");
		Assert.Contains("[log] state: GameStates.Playing", output);
		Assert.True(Saved(host, "currentLevel") >= 2);
		Assert.DoesNotContain("[exception]", output);
	}

	[Fact]
	public void PauseShowsTheOverlayAndATapContinues()
	{
		GameHost host = new GameHost();
		// the pause button twice, then the application sent to the background and back
		string output = host.Run("down 0 -100; wait 2; up; tap -162 278; wait 1; screen; tap 0 0; wait 1; screen; " +
			"tap -162 278; wait 1; screen; tap 0 0; wait 1; pause; wait 1; resume; wait 1; screen; tap 0 0; wait 1; screen; quit");
		string[] states = output.Split("[log] state: GameStates.");
		Assert.Equal(7, states.Length);
		for (int i = 1; i < states.Length; i += 2)
		{
			Assert.StartsWith("Paused", states[i]);
			Assert.Contains("NMLabel \"已暂停\"", states[i]);
			Assert.Contains("NMLabel \"点击继续\"", states[i]);
			Assert.StartsWith("Playing", states[i + 1]);
			Assert.DoesNotContain("已暂停", states[i + 1]);
		}
	}

	[Fact]
	public void KeysSaveAScreenshotSlowTimeAndQuit()
	{
		GameHost host = new GameHost();
		string output = host.Run("key Space; hold UpArrow 1; key Space; key Escape; wait 1; screen");
		MatchCollection shots = Regex.Matches(output, @"\[screenshot\] ([\d.]+)\.png");
		Assert.Equal(2, shots.Count);
		Assert.True(File.Exists(Path.Combine(host.folder, shots[1].Groups[1].Value + ".png")));
		// a second held on the up arrow passes as a tenth of it
		double slowed = double.Parse(shots[1].Groups[1].Value, CultureInfo.InvariantCulture) - double.Parse(shots[0].Groups[1].Value, CultureInfo.InvariantCulture);
		Assert.True(slowed < 0.3);
		Assert.Contains("[log] Application.Quit", output);
		Assert.DoesNotContain("stage gui", output);
	}
}
