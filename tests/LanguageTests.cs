using UnityEngine;
using Xunit;

public class LanguageTests : World
{
	[Fact]
	public void TextsFollowTheSystemLanguageANewLanguageAndThePlatform () {
		Application.systemLanguage = SystemLanguage.German;
		GameObject go = new GameObject ("language");
		go.AddComponent<Language> ();
		go.AddComponent<InputController> ();
		Engine.Frame ();

		Assert.Equal ("LAUF", Language.Get ("Run"));
		Assert.Equal (0.75f, Language.language.FontMultiplier);

		Language.SetNewLanguage (Language.Languages.fr);
		Assert.Equal ("PARCOURS", Language.Get ("Run"));

		Assert.Equal ("CLIQUEZ POUR RECOMMENCER", Language.Get ("Restart"));
		InputController.ActiveInputType = InputController.InputTypes.Gamepad;
		Assert.Equal ("A POUR RECOMMENCER", Language.Get ("Restart"));
	}
}
