using System;
using Xunit;

public class LanguageTests : GameTest
{
	[Fact]
	public void GetStringGivesEnglishOrRussianByTheSystemLanguageAndTheCodeWhenUnknown()
	{
		Assert.Equal("Saved", LanguageController.GetString("saved"));
		Assert.Equal("nothing", LanguageController.GetString("nothing"));
		Environment.SetEnvironmentVariable("LANG", "ru_RU.UTF-8");
		Assert.Equal("Сохранено", LanguageController.GetString("saved"));
	}
}
