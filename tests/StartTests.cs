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
		string english = LanguageManager.GetText("HUD_shield");

		Game.Load(Levels.First, () => Application.systemLanguage = SystemLanguage.Chinese);
		s = Game.Find<globalSettings>("globalSettings");
		Assert.Same(s.chineseAtlas, s.refAtlas.replacement);
		Assert.Same(s.chineseFont, s.refFont.replacement);
		Assert.False(s.useLatinFont);
		Assert.NotEqual(english, LanguageManager.GetText("HUD_shield"));
		Assert.NotEqual("HUD_shield", LanguageManager.GetText("HUD_shield"));
	}
}
