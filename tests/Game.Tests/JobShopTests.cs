/*
 * Plays scripted sessions through GameHost and then checks the shop from two sources: the host's
 * printed output, and the JSON in its PlayerPrefs file. Runs on one host share that file, so a
 * test first earns coins with Play, then runs the shop step against what was saved. Saved reads
 * one prefs section. Each section is a JSON string nested inside the top-level object, so it is
 * parsed twice. Count counts literal markers in the output.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

public class JobShopTests
{
	// Plays about n games: hold, sweep the cannon over the ground (firing, picking up coins), let go, tap on; then quits
	// (the next run starts at the menu, with what the finished games and levels saved).
	static string Play(int n)
	{
		StringBuilder s = new StringBuilder();
		for (int i = 0; i < n; i++)
		{
			s.Append("down 0 -150; ");
			// The x position is a triangle wave. At t=0 it is |160-320|-160 = 0, at t=160 it is
			// -160, at t=320 it is 0 and at t=480 it is 160. Each 64 moves (6.4 s) is one sweep,
			// so the 192 moves give three sweeps.
			for (int t = 0; t < 1920; t += 10) s.Append("move " + (Math.Abs((t + 160) % 640 - 320) - 160) + " -200; wait 0.1; ");
			s.Append("up; wait 2; tap 0 -100; wait 2; ");
		}
		return s + "quit";
	}

	/// <summary>
	/// The outer object maps section names to strings. The cast to string takes that inner JSON
	/// text, which is then parsed on its own.
	/// </summary>
	static JObject Saved(GameHost host, string key) { return JObject.Parse((string)JObject.Parse(host.prefs)[key]); }

	/// <summary>
	/// Regex.Escape makes markers containing brackets, such as "[sound] Upgrade", match literally.
	/// </summary>
	static int Count(string text, string part) { return Regex.Matches(text, Regex.Escape(part)).Count; }

	[Fact]
	public void UpgradesCostRisingPricesAndOneComesFreeThroughAVideo()
	{
		GameHost host = new GameHost();
		string tabs = "tap 92 -240; wait 0.3; tap -48 -201; wait 0.3; tap 92 -240; wait 0.3; tap 42 -201; wait 0.3; tap 92 -240; wait 0.3; tap -136 -201; wait 0.3; ";
		host.Run(Play(5));
		string output = host.Run("wait 2; down 92 -240; wait 0.5; screen; move 0 200; up; wait 0.3; screen; " + tabs + string.Concat(Enumerable.Repeat("tap 92 -240; wait 0.3; ", 15)) + "screen; quit");
		JObject stats = Saved(host, "Stats");
		int bought = (int)stats["bulletFrequencyUpgradesBought"];
		long balance = (long)stats["coinsBalance"];
		Assert.Contains("ButtonUpgrade [button] Button (92, -240) 144x50", output);
		Assert.Equal(1, (int)stats["bulletPowerUpgradesBought"]);
		Assert.Equal(1, (int)stats["coinUpgradesBought"]);
		Assert.InRange(bought, 2, 14);
		// Every bought upgrade plays one Upgrade sound: the fire-rate buys, plus the single power
		// buy and the single coin buy.
		Assert.Equal(bought + 2, Count(output, "[sound] Upgrade"));
		// Coins collected minus coins left is what the purchases spent. It must be at least the
		// sum given here.
		Assert.True((long)stats["coinsCollectedTotal"] - balance >= 1 + 3 + 2);
		// Each screen dump has the fire-rate caption, two lines later a ButtonUpgrade line, and
		// then the first numeric NMLabel, which is the price. Each dump gives one match, so the
		// first match is the opening price and the last is the price after buying stopped.
		MatchCollection prices = Regex.Matches(output, "\"射速\"(?:[^\n]*\n){2}ButtonUpgrade[^\n]*\n(?:[^\n]*\n)*?NMLabel \"(\\d+)\"");
		Assert.Equal("1", prices[0].Groups[1].Value);
		long last = long.Parse(prices[prices.Count - 1].Groups[1].Value);
		// Buying stops because the price has grown past the balance, not because the fifteen taps
		// ran out.
		Assert.True(last > 3 && last > balance, "the next fire-rate upgrade costs " + last + ", more than the " + balance + " coins left");

		// The offer falls on a random tab (fire rate, power, coins, offline); a paid upgrade first may open a theme dialog.
		host.Run(Play(30));
		int free = (int)Saved(host, "Stats")["currentFreeUpgradeAvailable"];
		Assert.InRange(free, 1, 4);
		// currentFreeUpgradeAvailable runs from 1 to 4 and picks the tab's x position, so the
		// value 2 taps -48. The following purchase is paid for with a rewarded video instead of
		// coins.
		output = host.Run("wait 3; screen; tap " + new[] { -136, -48, 42, 130 }[free - 1] + " -201; wait 0.3; tap 92 -240; wait 1; quit");
		Assert.Contains("NMLabel \"免费\"", output);
		Assert.Contains("[ad] ACT_CMD_VIDEO", output);
		Assert.Contains("[ad] rewarded video watched", output);
		Assert.Equal(0, (int)Saved(host, "Stats")["currentFreeUpgradeAvailable"]);
	}

	[Fact]
	public void CoinsEarnedAwayAreOfferedAndDoubledThroughAVideo()
	{
		GameHost host = new GameHost();
		host.Run(Play(4));
		host.Run("wait 2; tap 92 -240; wait 0.5; quit");
		long balance = (long)Saved(host, "Stats")["coinsBalance"];
		JObject root = JObject.Parse(host.prefs);
		JObject offline = Saved(host, "Offline");
		JToken t = offline["lastPayoutTime"];
		// lastPayoutTime is kept as separate y/m/d/hh/mm/ss fields. It is rebuilt as a DateTime,
		// moved back an hour, and written back in the same shape.
		DateTime away = new DateTime((int)t["y"], (int)t["m"], (int)t["d"], (int)t["hh"], (int)t["mm"], (int)t["ss"]).AddMinutes(-60);
		offline["lastPayoutTime"] = JObject.FromObject(new { y = away.Year, m = away.Month, d = away.Day, hh = away.Hour, mm = away.Minute, ss = away.Second });
		// Offline must go back into the root as a string, matching how the game stores its
		// sections.
		root["Offline"] = offline.ToString(Newtonsoft.Json.Formatting.None);
		File.WriteAllText(host.prefsFile, root.ToString());

		string output = host.Run("wait 3; screen; tap 0 44; wait 2; quit");
		// Takes the first numeric label after the earnings caption, which is the offered amount.
		long earned = long.Parse(Regex.Match(output, "\"你赚到了\"[^\n]*\n(?:[^\n]*\n)*?NMLabel \"(\\d+)\"").Groups[1].Value);
		Assert.InRange(earned, 175, 180); // 60 minutes at 175 coins an hour
		Assert.Contains("[ad] ACT_CMD_VIDEO", output);
		// Taking the video offer doubles the payout, so the balance grows by 2 * earned.
		Assert.Equal(balance + 2 * earned, (long)Saved(host, "Stats")["coinsBalance"]);
	}

	[Fact]
	public void AdsAskTheSwitchServiceInitAndShowInterstitials()
	{
		string output = new GameHost().Run("wait 2; tap 0 -100; wait 2; tap -162 278; wait 1; tap 0 0; wait 60; quit");
		Assert.Contains("[www] POST https://game.example/s/SwitchingState.aspx", output);
		// The output shows both the request and its error line, and the run still goes on to show
		// ads.
		Assert.Contains("SwitchingState.aspx error", output);
		Assert.Contains("[ad] ACT_CMD_INIT {\"cmd\":\"1\",\"exit\":\"0\"}", output);
		Assert.Contains("[ad] ShowBanner", output);
		Assert.Contains("state: GameStates.Paused", output);
		Assert.Equal(3, Count(output, "[ad] ACT_CMD_INSERT {\"cmd\":\"4\"}")); // pause (button and state), game over
	}

	[Fact]
	public void SoundsPlayAtTheSettingsVolumeAndFilesReplaceItems()
	{
		GameHost host = new GameHost();
		// The empty .wav files are named after audio items. The game logs that it replaces both of
		// them.
		File.WriteAllBytes(Path.Combine(host.folder, "Button.wav"), new byte[0]);
		File.WriteAllBytes(Path.Combine(host.folder, "Ball_Hit_2.wav"), new byte[0]);
		string script = "wait 1; tap -110 278; wait 1; quit";
		string output = host.Run(script);
		Assert.Contains("[log] Replacing audio item: Button", output);
		Assert.Contains("[log] Replacing audio item: Ball_Hit_2", output);
		Assert.Equal(2, Count(output, "[log] Replacement succesful!"));
		Assert.Contains("[sound] Button volume 1 pitch 1", output);
		Assert.Contains("[sound] Dialog_Open volume 1 pitch 1", output);

		// The sound button in the settings bar turns effects off: the themes dialog opens in silence.
		output = host.Run("tap -162 278; wait 1.5; tap -162 164; wait 1; screen; tap -110 278; wait 1; quit");
		Assert.Contains("FSprite Button_Sound_Off", output);
		Assert.Contains("\\\"soundFxOn\\\":false", host.prefs);
		Assert.Contains("[ad] ACT_CMD_INSERT", output);
		Assert.DoesNotContain("Dialog_Open", output);

		// After a restart the choice stays (badge and silence) until the button turns effects on again.
		output = host.Run("tap -162 278; wait 1.5; screen; tap -162 164; wait 1; tap -110 278; wait 1; quit");
		int badge = output.IndexOf("FSprite Button_Sound_Off");
		// The Off badge must appear before any sound line, which shows the saved setting was
		// applied before the first sound of the run.
		Assert.True(badge > 0 && output.IndexOf("[sound]") > badge);
		Assert.Contains("[sound] Dialog_Open", output);
		Assert.Contains("\\\"soundFxOn\\\":true", host.prefs);
	}
}
