using System;
using System.Collections;
using UnityEngine;
using Xunit;

public class HelperTests : World
{
	[Fact]
	public void AngleHelpersOnKnownAnglesWrapAround () {
		Vector2 up = Helpers.GetPower (90f, 2f);
		Assert.Equal (0f, up.x, 4);
		Assert.Equal (2f, up.y, 4);
		foreach (float angle in new[] { -135f, 0f, 60f, 179f }) {
			Assert.Equal (angle, Helpers.AngleOf (Helpers.GetPower (angle, 3f)), 3);
			Assert.Equal (angle, Helpers.AngleOf (new Vector2 (5f, -2f), new Vector2 (5f, -2f) + Helpers.GetPower (angle, 3f)), 3);
		}
		Assert.Equal (270f, Helpers.AbsAngle (Helpers.AngleOf (Helpers.GetPower (270f, 1f))), 3);
		Assert.Equal (10f, Helpers.AbsAngle (730f), 3);
		Assert.Equal (20f, Helpers.SmallestAngleDiff (10f, 350f), 3);
		Assert.Equal (-20f, Helpers.SmallestAngleDiff (350f, 10f), 3);
		Vector2 turned = Helpers.RotateAboutPoint (new Vector2 (2f, 1f), 90f, new Vector2 (1f, 1f));
		Assert.Equal (1f, turned.x, 4);
		Assert.Equal (2f, turned.y, 4);
	}

	[Fact]
	public void TimerFiresAfterItsDelayForEachRepeatAndNeverOnceCancelled () {
		int fired = 0, cancelledFired = 0;
		Timer timer = TimerManager.CreateTimer (() => fired++, 500f, 3);
		Timer cancelled = TimerManager.CreateTimer (() => cancelledFired++, 100f, 5);
		cancelled.Cancel ();

		Engine.Seconds (0.45f);
		Assert.Equal (0, fired);
		Engine.Seconds (0.1f);
		Assert.Equal (1, fired);
		Engine.Seconds (0.5f);
		Assert.Equal (2, fired);
		Engine.Seconds (2f);
		Assert.Equal (3, fired);
		Assert.False (timer);
		Assert.Equal (0, cancelledFired);
		Assert.False (cancelled);
	}

	[Fact]
	public void PauseStopsTimersButNotRealTimeWaits () {
		BuildRun (1, 4);
		Tap ("Keyboard Options");
		Assert.Equal (0f, Time.timeScale);

		int fired = 0;
		bool waited = false;
		TimerManager.CreateTimer (() => fired++, 100f);
		Level.level.StartCoroutine (After (Helpers.WaitForRealSeconds (0.25f), () => waited = true));
		Engine.Seconds (1f);
		Assert.Equal (0, fired);
		Assert.True (waited);

		Pause.pause.UnpauseGame ();
		Engine.Seconds (0.2f);
		Assert.Equal (1, fired);
	}

	[Fact]
	public void FlashWithEasingFadesToZeroUnlessTheSettingIsOff () {
		LoadGameplay ();
		tk2dSprite flash = ScreenFlash.screenFlash.GetComponent<tk2dSprite> ();

		ScreenFlash.screenFlash.Flash (0.5f, HopEase.Easing.Quadratic.Out);
		Assert.Equal (0.5f, flash.color.a);
		Engine.Frames (6);								// 0.1 of the 0.5 s fade: eased 0.36 of the way
		Assert.Equal (0.32f, flash.color.a, 3);
		Engine.Seconds (0.5f);
		Assert.Equal (0f, flash.color.a);

		Statistics.instance.screenFlashSetting = 0;
		ScreenFlash.screenFlash.Flash (0.5f, HopEase.Easing.Quadratic.Out);
		Engine.Frame ();
		Assert.Equal (0f, flash.color.a);
	}

	static IEnumerator After (IEnumerator wait, Action done) {
		yield return wait;
		done ();
	}
}
