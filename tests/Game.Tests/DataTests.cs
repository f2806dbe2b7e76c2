/*
 * Checks the shipped data files against the code that reads them. Every atlas element and stat
 * named by a theme or cannon must exist. Numbers must parse under a locale with another minus
 * sign. Every effect class must have a matching theme or cannon entry. Every language file must
 * hold each default key with nonempty text, and TextManager must serve the loaded texts. ThemeData
 * and CannonData are reached through static instance fields, and each test that reads them calls
 * Init first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using JalneRen;
using Xunit;

// The shipped data under Resources/ (copied to the test output with the game).
[Collection("Engine")]
public class DataTests
{
	/// <summary>
	/// Reads Resources/Languages/&lt;language&gt;.txt as JSON and returns the table stored under
	/// the language's own name. For example, German.txt must hold {"German": {...}}.
	/// </summary>
	static Dictionary<string, object> LanguageTexts(string language)
	{
		string text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Languages", language + ".txt"));
		return (Dictionary<string, object>)text.dictionaryFromJson()[language];
	}

	static void AssertElement(FAtlasManager atlases, string name, string user)
	{
		// Any exception from GetElementWithName counts as a missing element. Record.Exception
		// catches it, so the failure message names the element and the theme or cannon that asked
		// for it.
		Assert.True(Record.Exception(() => atlases.GetElementWithName(name)) == null, user + " names missing element '" + name + "'");
	}

	[Fact]
	public void EveryElementTheDataNamesIsInAnAtlas()
	{
		FAtlasManager atlases = new FAtlasManager();
		atlases.LoadAtlas("Atlases/Game");
		atlases.LoadAtlas("Atlases/Backgrounds");
		// Each font is loaded under its own name from the file of that name in Atlases. A positive
		// lineHeight shows that its data was read.
		foreach (string font in new[] { "Font_Big", "Font_Score", "Font_Small", "Font_Huge" })
		{
			atlases.LoadFont(font, font, "Atlases/" + font, 0, 0, new FTextParams());
			Assert.True(atlases.GetFontWithName(font).lineHeight > 0);
		}

		ThemeData.instance.Init();
		Assert.True(ThemeData.instance.GetThemeCount() > 0);
		// Theme 0 must be Egypt and cannon 0 Default, which fixes the first entry of each data
		// file.
		Assert.Equal("Egypt", ThemeData.instance.GetThemeInfo(0).themeId);
		for (int i = 0; i < ThemeData.instance.GetThemeCount(); i++)
		{
			ThemeInfo t = ThemeData.instance.GetThemeInfo(i);
			string[] names = { t.backgroundTopElement, t.backgroundBottomElement, t.backgroundTileElement, t.backgroundStretchedElement, t.cloudElement, t.ballElement, t.ballHighlightElement, "Themes/Previews/" + t.themeId };
			// An empty string marks an element that a theme does not use, so it is skipped. The
			// preview at Themes/Previews/<themeId> is checked for every theme.
			foreach (string name in names.Where(n => n != string.Empty))
			{
				AssertElement(atlases, name, "Theme " + t.themeId);
			}
			// unlockStat must name a field of Stats. GetField with no binding flags finds only
			// public fields, instance or static.
			Assert.True(typeof(Stats).GetField(t.unlockStat) != null, "Theme " + t.themeId + " unlock stat " + t.unlockStat);
		}

		CannonData.instance.Init();
		Assert.Equal("Default", CannonData.instance.GetCannonInfo(0).cannonId);
		for (int i = 0; i < CannonData.instance.GetCannonCount(); i++)
		{
			CannonInfo c = CannonData.instance.GetCannonInfo(i);
			AssertElement(atlases, c.cannonElement, "Cannon " + c.cannonId);
			AssertElement(atlases, c.wheelElement, "Cannon " + c.cannonId);
		}
	}

	[Fact]
	public void ThemesAndCannonsLoadUnderALocaleWithAnotherMinusSign()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		// Only Init runs under ar-SA. The asserts after it read back negative numbers, -1 and -7,
		// so the data must be parsed the same way whatever the current culture is.
		CultureInfo.CurrentCulture = new CultureInfo("ar-SA");
		try
		{
			ThemeData.instance.Init();
			CannonData.instance.Init();
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
		Assert.Equal(-1f, ThemeData.instance.GetThemeInfo("Volcano").ballTextOffsetY);
		Assert.Equal(-7f, CannonData.instance.GetCannonInfo("Default").wheelLeftX);
	}

	[Fact]
	public void EveryEffectClassHasItsThemeOrCannonInTheData()
	{
		ThemeData.instance.Init();
		CannonData.instance.Init();
		// A class in the JalneRen namespace named BackgroundEffect<X> or ThemeEffect<X> needs a
		// theme with id X, and CannonEffect<X> needs a cannon X. For example, ThemeEffectVolcano
		// needs theme Volcano. Classes with just the bare prefix as their name are skipped.
		foreach (Type type in typeof(ThemeData).Assembly.GetTypes().Where(t => t.Namespace == "JalneRen"))
		{
			foreach (string prefix in new[] { "BackgroundEffect", "ThemeEffect" })
			{
				if (type.Name.StartsWith(prefix) && type.Name != prefix)
				{
					Assert.True(ThemeData.instance.GetThemeInfo(type.Name.Substring(prefix.Length)) != null, type.Name);
				}
			}
			if (type.Name.StartsWith("CannonEffect") && type.Name != "CannonEffect")
			{
				Assert.True(CannonData.instance.GetCannonInfo(type.Name.Substring("CannonEffect".Length)) != null, type.Name);
			}
		}
		// These four cannon ids must exist whether or not an effect class names them.
		foreach (string id in new[] { "Default", "Space", "Spaceship", "Tank" })
		{
			Assert.True(CannonData.instance.GetCannonInfo(id) != null, id);
		}
	}

	[Fact]
	public void EveryLanguageHoldsEveryKeyOfTheDefaultAndOfTheThemes()
	{
		// ChineseSimplified serves as the default: its keys form the full set that every language
		// must hold.
		Dictionary<string, object> defaults = LanguageTexts("ChineseSimplified");
		ThemeData.instance.Init();
		for (int i = 0; i < ThemeData.instance.GetThemeCount(); i++)
		{
			ThemeInfo t = ThemeData.instance.GetThemeInfo(i);
			// Each theme's textId and SKIN_ plus its themeId, both upper-cased, must be keys. For
			// example, theme Egypt needs SKIN_EGYPT.
			Assert.True(defaults.ContainsKey(t.textId.ToUpper()), t.textId);
			Assert.True(defaults.ContainsKey("SKIN_" + t.themeId.ToUpper()), t.themeId);
		}
		Assert.Equal(11, TextManager.languages.Length);
		foreach (string language in TextManager.languages)
		{
			Dictionary<string, object> texts = LanguageTexts(language);
			foreach (string key in defaults.Keys)
			{
				Assert.True(texts.ContainsKey(key), language + " lacks " + key);
				// The cast throws if a value is not a string, so any value of another type also
				// fails the test.
				Assert.False(string.IsNullOrEmpty((string)texts[key]), language + " " + key);
			}
		}
	}

	[Fact]
	public void TextManagerReturnsTheLoadedTextsAndMarksUnknownKeys()
	{
		TextManager texts = TextManager.GetInstance();
		// LoadLanguage reports success as a bool and sets language to the name loaded.
		Assert.True(texts.LoadLanguage("German"));
		Assert.Equal("German", texts.language);
		Assert.Equal("PAUSE", texts.GetText("PAUSED"));
		// LEVEL must hold a format placeholder that string.Format fills with 7.
		Assert.Equal("LEVEL 7", string.Format(texts.GetText("LEVEL"), 7));
		// An absent key gives the marker text UNKNOWN_TEXT_KEY, not an exception or null.
		Assert.Equal("UNKNOWN_TEXT_KEY", texts.GetText("NO_SUCH_KEY"));
		// Loading a second language replaces the texts, so PAUSED now gives the Chinese text.
		Assert.True(texts.LoadLanguage("ChineseSimplified"));
		Assert.Equal("已暂停", texts.GetText("PAUSED"));
	}
}
