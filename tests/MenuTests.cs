/*
 * Finishes runs through the statistics, then walks the menu from stage select to run select and
 * checks that the pending unlocks are cleared there.
 */
using UnityEngine;
using Xunit;

public class MenuTests : World
{
	[Fact]
	public void RunsUnlockedByStatisticsWaitInTheMenuUntilRunSelectAnimatesTheirLocks () {
		BehindTheDemoGate (() => {
			LoadGameplay ();
			Vector2 first = new Vector2 (1, 1), second = new Vector2 (1, 2);
			Finish (0, 1);
			Finish (1, 1);
			Assert.True (HopikoMenu.menu.CheckRunToUnlock (first) && HopikoMenu.menu.CheckRunToUnlock (second));
			Assert.Equal (new[] { first, second }, Statistics.instance.RunsToUnlock);

			HopikoMenu.menu.TransitionToMenu ("StageSelect");	// as after a run: stage 1, just unlocked, is selected
			Engine.Seconds (1.5f);
			// The waits around this tap let each menu transition end before the next input.
			Tap ("Keyboard South");
			Engine.Seconds (1.5f);

			Assert.Equal (HopikoMenu.MenuScreens.RunSelect, HopikoMenu.menu.currentMenuScreen);
			Assert.False (HopikoMenu.menu.CheckRunToUnlock (first) || HopikoMenu.menu.CheckRunToUnlock (second));
			Assert.Empty (Statistics.instance.RunsToUnlock);
		});
	}
}
