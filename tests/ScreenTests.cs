/*
 * Builds small scenes with Play.Scene and checks the on-screen parts: economy counters and timers,
 * HUD steps, a typing text box and a fading overlay. Each test sets up components in the scene
 * callback, steps the host clock, then reads Host.Drawn, Host.Log or fields such as
 * economyDisplay. The expected rectangles assume a 1024 by 768 screen, as the HUD and overlay
 * checks show.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ScreenTests
{
	static at_EconomyManager Economy(string name, at_EconomyManager.econType type, float start, float max)
	{
		var economy = new GameObject(name).AddComponent<at_EconomyManager>();
		economy.economyType = type;
		economy.economyStart = start;
		economy.economyMax = max;
		return economy;
	}

	/// <summary>
	/// Single throws unless exactly one label with that text was drawn, so returning the text
	/// doubles as that check.
	/// </summary>
	static string Shown(string text) { return Host.Drawn.Single(d => d.control == "Label" && d.text == text).text; }

	[Fact]
	public void EconomyTriggersCountCoinsUpToTheMaxAndAMarkOpensTheDoor()
	{
		GameObject door = null, volume = null, player = null;
		at_EconomyManager coins = null;
		Play.Scene(() =>
		{
			// Coins run from 0 to a cap of 4. The Coin trigger adds 2 and then switches its volume
			// off. The Bonus trigger adds 1 only after a 5 s relay, longer than this test runs, so
			// the bonus never shows in the counts.
			coins = Economy("Coins", at_EconomyManager.econType.IntegerNum, 0f, 4f);
			door = Play.Inactive("Door");
			coins.economyMarks = new[] { new at_EconomyManager.EconPoint { markValue = 3f, onMarkTrigger = door } };
			player = new GameObject("Player");
			player.AddComponent<CharacterController>();
			volume = Play.Volume("Coin");
			var trigger = volume.AddComponent<at_EconomyTrigger>();
			trigger.economyManager = coins;
			trigger.triggerAmount = 2f;
			trigger.resetOnTrigger = true;
			var bonus = Play.Volume("Bonus").AddComponent<at_EconomyTrigger>();
			bonus.economyManager = coins;
			bonus.triggerAmount = 1f;
			bonus.relayOnActivate = true;
			bonus.relayDelay = 5f;
		});
		Host.Frame(0.1f);
		// Relaying on activation, the bonus waits out its delay whoever enters its volume
		Host.SendTrigger(GameObject.Find("Bonus"), "OnTriggerEnter", player.GetComponent<Collider>());
		Host.SendTrigger(volume, "OnTriggerEnter", player.GetComponent<Collider>());
		Assert.False(volume.activeSelf);
		volume.SetActive(true);
		// Entering with a plain collider leaves the count at 2.
		Host.SendTrigger(volume, "OnTriggerEnter", new GameObject("Crate").AddComponent<Collider>());
		Host.Frame(0.1f);
		Assert.Equal("2", Shown("2"));
		Assert.False(door.activeSelf);

		// A second player entry gives 2 + 2 = 4, the max, which passes the mark at 3 and opens the
		// door.
		Host.SendTrigger(volume, "OnTriggerEnter", player.GetComponent<Collider>());
		Host.Frame(0.1f);
		Assert.True(door.activeSelf);
		Assert.Equal("4", Shown("4"));
	}

	[Fact]
	public void AStartedTimerCountsDownByTheTimePassedAndFiresItsMark()
	{
		at_EconomyManager timer = null;
		GameObject alarm = null;
		Play.Scene(() =>
		{
			// A negative amount relayed on activation runs the timer down from 20. After the two
			// start frames and 2 s more it reads 00:18.00, and 0.6 s later it has passed the 17.5
			// mark, so the alarm switches on.
			timer = Economy("Timer", at_EconomyManager.econType.TimeMinSecHun, 20f, 20f);
			alarm = Play.Inactive("Alarm");
			timer.economyMarks = new[] { new at_EconomyManager.EconPoint { markValue = 17.5f, onMarkTrigger = alarm } };
			var start = new GameObject("Start").AddComponent<at_EconomyTrigger>();
			start.economyManager = timer;
			start.triggerAmount = -1f;
			start.relayOnActivate = true;
		});
		Host.Frame(0.1f);
		Host.Frame(0.1f);
		Host.Run(2f, 0.1f);
		Assert.Equal("00:18.00", timer.economyDisplay);
		Assert.False(alarm.activeSelf);
		Host.Run(0.6f, 0.1f);
		Assert.True(alarm.activeSelf);
	}

	[Fact]
	public void TimeDisplaysShowWholeSecondsMinutesAndHundredths()
	{
		Play.Scene(() =>
		{
			// 15 s shows as "15", 60 s as "01:00", and 75.7 s rounded to 2 places as "01:15.70".
			Economy("Seconds", at_EconomyManager.econType.TimeSec, 15f, 100f);
			Economy("Minutes", at_EconomyManager.econType.TimeMinSec, 60f, 100f);
			var hundredths = Economy("Hundredths", at_EconomyManager.econType.TimeMinSecHun, 75.7f, 100f);
			hundredths.economyRoundTo = 2;
		});
		Host.Frame(0.1f);
		Assert.Equal(new[] { "15", "01:00", "01:15.70" }, Host.Drawn.Select(d => d.text));
	}

	[Fact]
	public void AnInvalidEconomyReportsAndAbortsAndAStartOutsideTheLimitsIsCapped()
	{
		at_EconomyManager inverted = null, capped = null;
		Play.Scene(() =>
		{
			// A max of -1 is not above the min of 0, so this economy aborts. A start of 150 over a
			// max of 100 is capped and shows as "100%".
			inverted = Economy("Inverted", at_EconomyManager.econType.IntegerNum, 0f, -1f);
			capped = Economy("Capped", at_EconomyManager.econType.PercentNum, 150f, 100f);
		});
		Host.Frame(0.1f);
		Assert.False(inverted.enabled);
		Assert.Contains(Host.Log, l => l.Contains("Inverted Economy Max is less than or equal to Economy Min. Aborting."));
		Assert.Equal("100%", capped.economyDisplay);
	}

	[Fact]
	public void HUDTriggersShowAStepAtTheHUDsDepthFadeItInAndRepeatOnEachActivation()
	{
		at_HUDManager hud = null;
		GameObject fade = null, hide = null;
		var map = new Texture2D(200, 100);
		Play.Scene(() =>
		{
			hud = new GameObject("HUD").AddComponent<at_HUDManager>();
			// Step 1 is the 200x100 map. hudLeft 0.5 and hudWidth 0.25 of 1024 give x 512 and
			// width 256, and keeping its 2:1 aspect gives height 128.
			hud.hudTextures = new Texture[] { new Texture2D(10, 10), map };
			hud.hudDepth = 3;
			hud.hudLeft = 0.5f;
			hud.hudWidth = 0.25f;
			// With fadeLeft 0, a fading step is drawn mid-fade somewhere between x 0 and 512 with
			// partial alpha.
			hud.fadeLeft = 0f;
			hud.fadeWidth = 0.25f;
			var step = new GameObject("Show map").AddComponent<at_HUDTrigger>();
			step.hudManager = hud.gameObject;
			step.hudItem = 1;
			fade = Play.Inactive("Fade map");
			var fader = fade.AddComponent<at_HUDTrigger>();
			fader.hudManager = hud.gameObject;
			fader.hudItem = 1;
			fader.hudFade = true;
			fader.resetOnTrigger = true;
			hide = Play.Inactive("Hide map");
			var hider = hide.AddComponent<at_HUDTrigger>();
			hider.hudManager = hud.gameObject;
			hider.hudItem = -1;
			hider.resetOnTrigger = true;
		});
		Host.Frame(0.1f);
		Host.Frame(0.1f);
		var drawn = Assert.Single(Host.Drawn);
		Assert.Same(map, drawn.texture);
		Assert.Equal(new Rect(512f, 0f, 256f, 128f), drawn.rect);
		Assert.Equal(3, drawn.depth);

		fade.SetActive(true);
		Host.Run(0.6f, 0.1f);
		drawn = Assert.Single(Host.Drawn);
		Assert.InRange(drawn.rect.x, 1f, 511f);
		Assert.InRange(drawn.color.a, 0.1f, 0.9f);
		Host.Run(0.6f, 0.1f);
		Assert.Equal(512f, Assert.Single(Host.Drawn).rect.x);

		// hudTextures has only indices 0 and 1, and asking for step 2 leaves nothing drawn.
		hud.RequestHUDStep(2);
		Host.Frame(0.1f);
		Assert.Empty(Host.Drawn);
		// Reset On Trigger: each activation asks once and switches the trigger off, so each one shows or hides the map again
		for (int i = 0; i < 2; i++)
		{
			fade.SetActive(true);
			Host.Frame(0.1f);
			Assert.Single(Host.Drawn);
			hide.SetActive(true);
			Host.Frame(0.1f);
			Assert.Empty(Host.Drawn);
		}
		// The hider's step -1 logs once per activation, so twice in all.
		Assert.Equal(2, Host.Log.Count(l => l.Contains("index -1 out of range")));

		// After a reverse fade has hidden it, a step shown without a fade is drawn untinted
		hud.RequestHUDFade(1, true);
		// 1.2 s lets the reverse fade finish at alpha 0 while the step is still drawn.
		Host.Run(1.2f, 0.1f);
		Assert.Equal(0f, Assert.Single(Host.Drawn).color.a);
		hud.RequestHUDStep(1);
		Host.Frame(0.1f);
		Assert.Equal(Color.white, Assert.Single(Host.Drawn).color);
	}

	[Fact]
	public void ATypeBoxTypesItsTextLetterByLetterKeepingTagsAndSkipsOnAKey()
	{
		GameObject next = null;
		at_TypeBox box = null;
		Play.Scene(() =>
		{
			next = Play.Inactive("Next");
			box = new GameObject("Box").AddComponent<at_TypeBox>();
			box.textToDisplay = "<b>Hi</b> there";
			box.displayDelay = 0f;
			box.typeIntervalVariance = 0f;
			box.allowSkip = true;
			box.letterTypeSFX = AudioClip.Create("tick", 500, 1, 1000, false);
			box.activateOnComplete = next;
		});
		Host.Frame(0.1f);
		Host.Frame(0.1f);
		// With no delay or variance, the first typed letter appears inside the bold tags, already
		// closed.
		Assert.Equal("<b>H</b>", Assert.Single(Host.Drawn).text);
		Assert.True(box.GetComponent<AudioSource>().isPlaying);
		Host.Run(0.3f, 0.1f);
		Assert.Equal("<b>Hi</b>", Assert.Single(Host.Drawn).text);

		// Space and return skip the rest. The full text then shows, activateOnComplete is switched
		// on and the tick sound stops.
		Host.Press("space");
		Host.Frame(0.1f);
		Host.Press("return");
		Host.Run(0.2f, 0.1f);
		Assert.Equal("<b>Hi</b> there", Assert.Single(Host.Drawn).text);
		Assert.True(next.activeSelf);
		Assert.False(box.GetComponent<AudioSource>().isPlaying);
	}

	[Fact]
	public void ATypeBoxTypesATextWithAnUnclosedTagOrALoneLessThanSignAndWarnsOfTheTag()
	{
		at_TypeBox box = null;
		Play.Scene(() =>
		{
			box = new GameObject("Box").AddComponent<at_TypeBox>();
			box.textToDisplay = "Press <Enter> if 1 < 2";
			box.displayDelay = 0f;
			box.letterTypeInterval = 0.05f;
			box.typeIntervalVariance = 0f;
		});
		// The text has 22 characters at 0.05 s each, 1.1 s in all, so 1.5 s in 0.01 s frames
		// finishes the typing.
		Host.Run(1.5f, 0.01f);
		Assert.Equal("Press <Enter> if 1 < 2", Assert.Single(Host.Drawn).text);
		Assert.Contains("Warning: TypeBox [InitializeTextToDisplay] : Matching html end code for '<Enter>' not found. Will ignore html code strip.", Host.Log);
	}

	[Fact]
	public void AnOverlayFadesUpAlongItsCurveHoldsAndFadesDown()
	{
		var black = new Texture2D(4, 4);
		Play.Scene(() =>
		{
			var overlay = new GameObject("Overlay").AddComponent<at_OverlayFader>();
			overlay.overlayImage = black;
			overlay.overlayDepth = -2;
			overlay.overlayFadeUp = true;
			overlay.fadeUpDuration = 1f;
			overlay.fadeUpInterpolation = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 0.9f), new Keyframe(1f, 1f));
			overlay.overlayFadeDown = true;
			overlay.fadeDownStart = 1f;
			overlay.fadeDownDuration = 1f;
		});
		Host.Run(0.6f, 0.1f);
		var drawn = Assert.Single(Host.Drawn);
		// An alpha of 0.9 after 0.6 s is the curve's middle key at 0.5. The overlay is drawn full
		// screen at its own depth.
		Assert.Equal(0.9f, drawn.color.a, 3);
		Assert.Equal(-2, drawn.depth);
		Assert.Equal(new Rect(0f, 0f, 1024f, 768f), drawn.rect);
		Host.Run(1f, 0.1f);
		// The overlay holds at full alpha until the fade down, is at 0.5 halfway through it, and
		// is no longer drawn once it ends.
		Assert.Equal(1f, Assert.Single(Host.Drawn).color.a);
		Host.Run(1f, 0.1f);
		Assert.Equal(0.5f, Assert.Single(Host.Drawn).color.a, 3);
		Host.Run(1f, 0.1f);
		Assert.Empty(Host.Drawn);
	}
}
