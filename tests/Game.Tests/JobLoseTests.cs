using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Balls, power-ups and their drops come from the game's unseeded generator, so two tests try a few
/// fresh games until the random part allows the step (five coins collected; a power-up crossing the way tracked).</summary>
public class JobLoseTests
{
	static string Repeat(string command, int times) { return string.Join("; ", Enumerable.Repeat(command, times)) + "; "; }

	/// <summary>Held touches that start and end at (0, 40) and sweep the cannon across on the way; a second chance
	/// offer that opens meanwhile gets the next touch on its video button there.</summary>
	static string Sweeps(int times)
	{
		StringBuilder s = new StringBuilder("down 0 40; ");
		foreach (int x in new[] { -53, -107, -160, -107, -53, 0, 53, 107, 160, 107, 53, 0 }) s.Append("move " + x + " 40; wait 0.1; ");
		return Repeat(s + "up", times);
	}

	/// <summary>Start, leave the cannon alone (balls reach it in 14 to 22 s), and tap a point once a second meanwhile.</summary>
	static string WaitForHit(string tap) { return "tap 0 -200; wait 12; " + Repeat("tap " + tap + "; wait 1; screen", 16); }

	static long Saved(GameHost host, string stat) { return long.Parse(Regex.Match(host.prefs, stat + @"\\"":(\d+)").Groups[1].Value); }

	/// <summary>A host whose saved stats (written by the game on a first run) get the given values.</summary>
	static GameHost Seeded(params (string stat, int value)[] values)
	{
		GameHost host = new GameHost();
		host.Run("quit");
		string prefs = host.prefs;
		foreach (var v in values) prefs = Regex.Replace(prefs, v.stat + @"\\"":\d+", v.stat + "\\\":" + v.value);
		File.WriteAllText(host.prefsFile, prefs);
		return host;
	}

	[Fact]
	public void LoseOffersSecondChanceThenScoreBoardAndMenu()
	{
		GameHost host = null;
		string output = "";
		for (int i = 0; i < 8 && !output.Contains("ButtonUpgrade [button] Button (0, -48)"); i++)
			output = (host = new GameHost()).Run("tap 0 -200; " + Sweeps(70) + "screen; tap 0 -48; wait 2; tap 0 -200; wait 2; screen; quit");
		Assert.Equal(2, Regex.Matches(output, "rewarded video watched").Count);
		Assert.Contains("NMLabel \"最高分：" + Saved(host, "scoreRecord") + "\"", output);
		Assert.Contains("[log] state: GameStates.Payout", output);
		Assert.True(Saved(host, "coinsBalance") >= 15);

		string declined = new GameHost().Run(WaitForHit("0 150") + "quit");
		Assert.Contains("SecondChanceButton [button]", declined);
		Assert.DoesNotContain("ACT_CMD_VIDEO", declined);
		Assert.Contains("NMLabel \"最高分：", declined);
		Assert.Contains("[log] state: GameStates.Payout", declined);
		Assert.DoesNotContain("Confetti", declined);
	}

	[Fact]
	public void BossComesWithMessageAndDefeatingItWins()
	{
		// Level 5 is a boss level once bosses are on (secret window). The game set up before the switch is lost without a
		// touch; the next one gets the boss power, and 65 fire rate upgrades bought with the added coins bring it down.
		GameHost host = Seeded(("currentLevel", 5));
		string output = host.Run("down -162 278; wait 11; up; wait 0.5; " + Repeat("gui Add coins", 3) + "gui Bosses; gui Close; wait 0.5; screen; tap 0 -200; wait 120; "
			+ "tap 0 -200; wait 3; tap 0 -109; wait 1; tap -136 -201; wait 0.5; " + Repeat("tap 92 -240; wait 0.1", 65)
			+ "tap 0 -100; wait 1.5; screen; " + Repeat(Sweeps(1) + "tap 0 40; screen", 15) + "quit");
		Assert.Contains("NMLabel \"Bosses enabled\"", output);
		Assert.Contains("NMLabel \"首领战！\"", output);
		Assert.Contains("FSprite Themes/Boulder", output);
		Assert.Equal(250, Saved(host, "bossPowerInCurrentLevel"));
		Assert.Equal(250, Saved(host, "bossPowerHitsInCurrentLevel"));
		Assert.Contains("NMLabel \"第5关通过！\"", output);
	}

	[Fact]
	public void ShotPowerUpGivesItsPower()
	{
		StringBuilder s = new StringBuilder("tap 0 -200; down -190 40; ");
		for (int i = 1; i <= 55; i++)
		{
			double p = i * 0.1 % 1, x = -192 + 100 * (i * 0.1 - 0.7) + 110 + 30 * (p < 0.5 ? 4 * p - 1 : 3 - 4 * p);
			s.Append("move " + (int)Math.Clamp(x, -185, 185) + " 40; wait 0.1; " + (i == 12 ? "screen; " : ""));
		}
		for (int k = 0; k <= 36; k++) s.Append("move " + (20 * Math.Abs(k - 18) - 180) + " 40; wait 0.1; screen; ");
		string output = "";
		for (int i = 0; i < 25 && !Regex.IsMatch(output, "Floater \"(护盾|冰冻|分裂)！\""); i++)
			output = new GameHost().Run(s + "up; quit", cohort: "PowerUps");
		Assert.Contains("FSprite PowerUp_Left", output);
		Assert.Matches("Floater \"(护盾|冰冻|分裂)！\"", output);
	}

	[Fact]
	public void ExtraLivesBuyUnpaidThenUseOne()
	{
		GameHost host = new GameHost();
		string buy = host.Run(WaitForHit("40 40") + "quit", cohort: "ExtraLives");
		Assert.Contains("BuyExtraLifeButton [button]", buy);
		Assert.Contains("[purchase] extra_lives unpaid", buy);
		Assert.Equal(0, Saved(host, "heartsBalance"));

		// Billing never pays here, so the hearts of a bought pack are put in the saved stats where the game keeps them.
		host = Seeded(("heartsBalance", 2), ("heartsBoughtTotal", 10));
		string use = host.Run(WaitForHit("40 40") + "wait 90; tap 0 150; wait 2; screen; quit", cohort: "ExtraLives");
		Assert.Contains("UseExtaLifeButton [button]", use);
		Assert.DoesNotContain("ACT_CMD_VIDEO", use);
		Assert.Equal(2, Regex.Matches(use, "\\[vibrate\\]").Count);
		Assert.Equal(1, Saved(host, "heartsBalance"));
		Assert.Contains("FSprite Heart", use);
	}

	[Fact]
	public void PositiveDeathThrowsConfetti()
	{
		string output = new GameHost().Run(WaitForHit("0 150") + "quit", cohort: "PositiveDeath");
		Assert.Contains("[ad] ACT_CMD_INSERT", output);
		Assert.Contains("Confetti (", output);
	}
}
