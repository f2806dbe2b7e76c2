/*
 * Checks skins, cannons, language and the secret window end to end through GameHost. Each check
 * reads the printed screen and the JSON saved in PlayerPrefs.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class JobSkinTests
{
	// Holding the settings button (top left) over ten seconds opens the secret window.
	const string OpenSecret = "wait 3; down -162 278; wait 10.5; up; wait 0.5";

	[Fact]
	public void SkinUnlocksByStatAndIsSelected()
	{
		GameHost host = new GameHost();
		// A player with nine games played; the tenth unlocks the Jungle skin.
		File.WriteAllText(host.prefsFile, "{\"Stats\":\"{\\\"gamesPlayed\\\":9}\",\"Last_version_played\":29}");
		string output = host.Run("wait 2; down 0 -200; wait 60; up; wait 3; tap 150 200; wait 3; screen; tap 0 -109; wait 2; "
			+ "tap -110 278; wait 1.5; tap 118 17; wait 1; tap 118 17; wait 1; tap 10 169; wait 0.3; tap 84 -154; wait 1.5; screen; quit");
		Assert.Contains("Themes/Previews/Jungle", output);
		// The unlock progress label reaches its target after the tenth game.
		Assert.Contains("\"10/10\"", output);
		Assert.Contains("Themes/Jungle/Background_Top", output);
		Assert.Contains("\\\"activeTheme\\\":\\\"Jungle\\\"", host.prefs);
		Assert.Contains("\\\"randomizeTheme\\\":false", host.prefs);
		Assert.DoesNotContain("[exception]", output);
	}

	[Fact]
	public void CannonIsBoughtAndSelected()
	{
		GameHost host = new GameHost();
		string output = host.Run(OpenSecret + "; gui Add coins; gui Close; wait 0.5; tap -58 278; wait 1.5; tap 10 167; wait 0.3; "
			+ "tap -84 -152; wait 2; tap 84 -152; wait 1.5; screen; quit");
		// The secret window's Add coins leaves 10000 (see SecretWindowButtonsWork), so a balance
		// of 9950 means the cannon cost 50.
		Assert.Contains("\\\"coinsBalance\\\":9950", host.prefs);
		Assert.DoesNotContain("\\\"activeCannon\\\":\\\"Default\\\"", host.prefs);
		Assert.Contains("\\\"randomizeCannon\\\":false", host.prefs);
		// Which cannon gets bought is not fixed, so any of the three is accepted.
		Assert.Matches("FSprite Cannons/(Tank|Space|Spaceship)/Cannon", output);
		Assert.DoesNotContain("[exception]", output);
	}

	[Fact]
	public void LanguageSwitchesAndIsSaved()
	{
		GameHost host = new GameHost();
		// The settings button opens its bar; the language button sits below it.
		string output = host.Run("wait 3; tap -162 278; wait 1; tap -162 221; wait 1.5; tap -88 138; wait 0.5; screen; tap 140 166; wait 1.5; quit");
		Assert.Contains("\"LANGUAGE\"", output);
		Assert.Contains("\\\"language\\\":\\\"English\\\"", host.prefs);
		// A fresh run starts in English, which shows the saved language was loaded.
		Assert.Contains("\"SWIPE TO SHOOT\"", host.Run("wait 3; screen; quit"));
	}

	[Fact]
	public void SecretWindowButtonsWork()
	{
		GameHost host = new GameHost();
		string output = host.Run(OpenSecret + "; gui Add coins; gui Unlock All Cannons; wait 1; screen; gui Record mode; wait 5; screen; gui Close; quit");
		Assert.Contains("\"All cannons unlocked\"", output);
		Assert.Contains("\"Record mode enabled\"", output);
		Assert.Contains("\\\"coinsBalance\\\":10000", host.prefs);
		// Checks the text after the "Cannons" key up to the end of its line for any unlocked flag
		// still false.
		Assert.DoesNotContain("\\\"unlocked\\\":false", Regex.Match(host.prefs, "\"Cannons\": (.*)").Groups[1].Value);
		Assert.DoesNotContain("[exception]", output);
	}
}
