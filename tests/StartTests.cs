/*
 * Loads the first level under a chosen device language and checks what the game picks for it. The
 * language is set in the callback given to Game.Load. The tests then check which atlas and font
 * globalSettings puts into its reference slots, and what text LanguageManager returns. Languages
 * with no entry of their own, and Chinese when Levels.GameStick is set, must give the English
 * text. Each Language resource file must hold the same set of keys as the English one.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void SettingsPickTheDeviceLanguage()
	{
		Game.Load(Levels.First, () => Application.systemLanguage = SystemLanguage.English);
		globalSettings s = Game.Find<globalSettings>("globalSettings");
		Assert.Same(s.latinAtlas, s.refAtlas.replacement);
		Assert.Same(s.latinFont, s.refFont.replacement);
		// The English text is kept so the Chinese run below can be checked to differ from it.
		string english = LanguageManager.GetText("HUD_shield");

		Game.Load(Levels.First, () => Application.systemLanguage = SystemLanguage.Chinese);
		// The reload replaces the scene objects, so the settings are looked up again instead of
		// reusing the earlier reference.
		s = Game.Find<globalSettings>("globalSettings");
		Assert.Same(s.chineseAtlas, s.refAtlas.replacement);
		Assert.Same(s.chineseFont, s.refFont.replacement);
		Assert.False(s.useLatinFont);
		Assert.NotEqual(english, LanguageManager.GetText("HUD_shield"));
		// Besides differing from English, the Chinese text must not just be the key itself.
		Assert.NotEqual("HUD_shield", LanguageManager.GetText("HUD_shield"));
	}

	[Fact]
	public void UnlistedLanguagesFallBackToEnglishAndEveryLanguageFileHoldsTheSameKeys()
	{
		Game.Load(Levels.First, () => Application.systemLanguage = SystemLanguage.English);
		string english = LanguageManager.GetText("GUI_done");
		foreach (SystemLanguage unlisted in new[] { SystemLanguage.Japanese, SystemLanguage.Unknown })
		{
			Game.Load(Levels.First, () => Application.systemLanguage = unlisted);
			Assert.Equal(english, LanguageManager.GetText("GUI_done"));
			Assert.True(Game.Find<globalSettings>("globalSettings").useLatinFont);
		}
		// With GameStick set, Chinese must still give the English text.
		Game.Load(Levels.First, () => { Application.systemLanguage = SystemLanguage.Chinese; Levels.GameStick = true; });
		Assert.Equal(english, LanguageManager.GetText("GUI_done"));

		foreach (Language language in System.Enum.GetValues(typeof(Language)))
			Assert.Equal(Keys(Language.English), Keys(language));
	}

	static string[] Keys(Language language)
	{
		// Loads the resource named after the enum value and keeps only lines holding '='. It takes
		// the text before the first '=' and sorts the keys, so the order of lines in a file does
		// not matter; "GUI_done=Done" gives "GUI_done". A key written twice is kept twice, so
		// duplicates make the arrays differ.
		return ((TextAsset)Resources.Load("Languages/" + language)).text.Split('\n').Where(l => l.Contains("=")).Select(l => l.Substring(0, l.IndexOf('='))).OrderBy(k => k).ToArray();
	}
}
