/*
 * Sets the system language to German before loading, so the first texts come out German, then
 * switches language and input type; the finally puts the system language back for later tests.
 */
using UnityEngine;
using Xunit;

public class LanguageTests : World
{
	[Fact]
	public void TextsFollowTheSystemLanguageANewLanguageAndThePlatform () {
		SystemLanguage system = Application.systemLanguage;
		Application.systemLanguage = SystemLanguage.German;
		try {
			LoadGameplay ();

			Assert.Equal ("LAUF", Language.Get ("Run"));
			Assert.Equal (0.75f, Language.language.FontMultiplier);

			Language.SetNewLanguage (Language.Languages.fr);
			Assert.Equal ("PARCOURS", Language.Get ("Run"));
			Assert.Equal ("NoSuchText", Language.Get ("NoSuchText"));	// an id the file lacks shows as itself

			// The restart text depends on the active input type.
			InputController.ActiveInputType = InputController.InputTypes.Mouse;
			Assert.Equal ("CLIQUEZ POUR RECOMMENCER", Language.Get ("Restart"));
			InputController.ActiveInputType = InputController.InputTypes.Gamepad;
			Assert.Equal ("A POUR RECOMMENCER", Language.Get ("Restart"));
		}
		finally { Application.systemLanguage = system; }
	}
}
