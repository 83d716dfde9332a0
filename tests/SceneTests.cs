/*
 * Drives a scripted menu scene through the test host: each test resets the host, registers scene
 * builders by name, loads the menu, then clicks, steps frames and inspects what was drawn, logged
 * or left in the scene. BuildMenuScene pairs every label with a menu button and a scene-manager
 * control at the same index, and ClickButton and DrawnButton both rely on that index. All tests
 * share the static Host's scenes, clock and logs, which is why the assembly turns off xUnit's
 * parallel test runs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SceneTests
{
	/// <summary>
	/// Order matters: index i gives both the button's top at i * 0.1 of the screen height and the
	/// control at controls[i].
	/// </summary>
	static readonly string[] labels = { "SFX", "Voice", "Music", "Captions", "Easy", "Play", "Quit", "Nowhere" };
	/// <summary>
	/// Set by each BuildMenuScene call so tests can pick the loading screen out of the drawn
	/// textures.
	/// </summary>
	static Texture2D loading;

	/// <summary>A menu scene as a designer sets it up: a scene manager with a control for each button of a menu made after it, a loading screen switch and two tagged sounds.</summary>
	static at_SceneManager BuildMenuScene()
	{
		var manager = new GameObject("SceneManager").AddComponent<at_SceneManager>();
		var menu = manager.menu = new GameObject("Menu").AddComponent<at_MenuManager>();
		menu.buttonPressSfx = AudioClip.Create("click", 4410, 1, 44100, false);
		menu.buttons = new at_MenuManager.MenuButton[labels.Length];
		for (int i = 0; i < labels.Length; i++)
		{
			// Buttons stack down the screen in tenths of its height. The alt label is what a
			// toggled-off option shows, as the SFX test checks with "SFX Off".
			menu.buttons[i] = new at_MenuManager.MenuButton { buttonLabel = labels[i], buttonAltLabel = labels[i] + " Off", buttonTop = i * 0.1f, buttonWidth = 0.2f, buttonHeight = 0.1f, disableButtons = new int[0] };
			manager.controls.Add(new at_SceneManager.ButtonHandle { buttonLabel = labels[i], labelNames = new string[0], levelName = "" });
		}
		manager.controls[0].option = at_SceneManager.OptionMap.SFX;
		manager.controls[1].option = at_SceneManager.OptionMap.Voice;
		manager.controls[2].option = at_SceneManager.OptionMap.Music;
		manager.controls[3].option = at_SceneManager.OptionMap.Captions;
		manager.controls[4].buttonAction = at_SceneManager.ButtonAction.Cycle;
		manager.controls[4].labelNames = new[] { "Easy", "Normal", "Hard" };
		manager.controls[5].buttonAction = at_SceneManager.ButtonAction.LoadLevel;
		manager.controls[5].levelName = "Level";
		manager.controls[6].buttonAction = at_SceneManager.ButtonAction.QuitGame;
		// Unregistered is never registered with the host, so clicking Nowhere has to leave the
		// menu scene active.
		manager.controls[7].buttonAction = at_SceneManager.ButtonAction.LoadLevel;
		manager.controls[7].levelName = "Unregistered";
		new GameObject("Loading").AddComponent<at_LoadingScreenSwitch>().loadingScreenTexture = loading = new Texture2D(4, 4);
		// The sounds' object names equal their type names, which is how Muted("SFX") and
		// Muted("Voice") find them.
		foreach (var type in new[] { at_SFXObject.SoundType.SFX, at_SFXObject.SoundType.Voice }) TaggedSound(type.ToString(), type);
		return manager;
	}

	static AudioSource TaggedSound(string name, at_SFXObject.SoundType type)
	{
		var sound = new GameObject(name).AddComponent<AudioSource>();
		sound.gameObject.AddComponent<at_SFXObject>().soundType = type;
		return sound;
	}

	/// <summary>Loads the menu scene, with what the designer adds to its scene manager, and runs two frames.</summary>
	static void StartInMenu(System.Action<at_SceneManager> designer = null)
	{
		// The designer callback runs inside the Menu builder, so every later load of Menu builds
		// the scene and runs the designer again.
		Host.Reset();
		Host.RegisterScene("Menu", () =>
		{
			at_SceneManager manager = BuildMenuScene();
			designer?.Invoke(manager);
		});
		Host.RegisterScene("Level", () => new GameObject("Floor"));
		SceneManager.LoadScene("Menu");
		Host.Run(0.2f, 0.1f);
	}

	static void ClickButton(string label)
	{
		// Clicks 30 px below a button's top on a 768-high screen, so Quit at index 6 lands at y =
		// 768 * 0.1 * 6 + 30 = 490.8. "Normal" is not in labels because the Cycle button only
		// shows it after a click, so it maps to that button's index 4.
		Host.Click(100f, 768f * 0.1f * (label == "Normal" ? 4 : System.Array.IndexOf(labels, label)) + 30f);
		Host.Frame(0.1f);
	}

	static string DrawnButton(int index)
	{
		// Counts only Button draws, in draw order, so index 0 is SFX and 4 is the Cycle button.
		return Host.Drawn.Where(d => d.control == "Button").ElementAt(index).text;
	}

	static bool Muted(string name) { return GameObject.Find(name).GetComponent<AudioSource>().mute; }

	[Fact]
	public void AClickedToggleMutesTheSoundsOfItsTypeAndPlaysThePressSound()
	{
		StartInMenu();
		var menu = Object.FindObjectOfType<at_MenuManager>();

		ClickButton("SFX");
		// The press sound plays from an AudioSource on the menu's own object, and only the sound
		// tagged SFX is muted.
		Assert.True(menu.GetComponent<AudioSource>().isPlaying);
		Assert.True(Muted("SFX"));
		Assert.False(Muted("Voice"));
		Host.Frame(0.1f);
		// The label swap is checked on the frame after the click.
		Assert.Equal("SFX Off", DrawnButton(0));

		ClickButton("SFX");
		Assert.False(Muted("SFX"));
		Host.Frame(0.1f);
		Assert.Equal("SFX", DrawnButton(0));

		ClickButton("Voice");
		// A Voice sound created after Voice was switched off is also muted within one frame.
		AudioSource late = TaggedSound("Late voice", at_SFXObject.SoundType.Voice);
		Host.Frame(0.1f);
		Assert.True(late.mute);

		// A text cache longer than the menu's text fields and a control with no button are passed over
		StartInMenu(manager => manager.textState.AddRange(new[] { "Old name", "Old city" }));
		Object.FindObjectOfType<at_SceneManager>().controls.Insert(0, new at_SceneManager.ButtonHandle { buttonLabel = "Gone" });
		ClickButton("SFX");
		Assert.True(Muted("SFX"));
	}

	[Fact]
	public void ACycleControlStepsItsLabelAndQuitAsksToQuit()
	{
		StartInMenu();
		var manager = Object.FindObjectOfType<at_SceneManager>();

		// One click steps Easy to Normal, and the scene manager then reports Normal as a set
		// option and Easy as gone. Two more clicks go to Hard and wrap back to Easy.
		ClickButton("Easy");
		Host.Frame(0.1f);
		Assert.Equal("Normal", DrawnButton(4));
		Assert.True(manager.HasOption("Normal"));
		Assert.True(manager.GetOptionState("Normal"));
		Assert.False(manager.HasOption("Easy"));
		ClickButton("Normal");
		ClickButton("Normal");
		Host.Frame(0.1f);
		Assert.Equal("Easy", DrawnButton(4));

		Assert.False(Host.QuitRequested);
		ClickButton("Quit");
		Assert.True(Host.QuitRequested);
	}

	[Fact]
	public void ALoadLevelControlShowsTheLoadingScreenAndReturningKeepsTheSceneManagerMenuMusicAndOptions()
	{
		GameObject lamp = null;
		StartInMenu(manager =>
		{
			// A music object given, the menu left to be found, and a menu trigger on this scene's menu
			manager.musicObject = new GameObject("Music");
			manager.musicObject.AddComponent<at_MusicManager>();
			var trigger = new GameObject("Trigger").AddComponent<at_MenuTrigger>();
			trigger.menuManager = manager.menu;
			// lamp is reassigned each time the designer runs, so the final check reads the Lamp of
			// the reloaded menu scene.
			trigger.buttonControls = new[] { new at_MenuTrigger.ButtonControl { buttonLabel = "SFX", buttonAction = at_MenuTrigger.ButtonAct.activeOppositePress, targetObject = lamp = new GameObject("Lamp") } };
			manager.menu = null;
		});
		var first = Object.FindObjectOfType<at_SceneManager>();
		ClickButton("SFX");

		// Nowhere's level is not registered, so 0.3 s later the menu is still the active scene.
		ClickButton("Nowhere");
		Host.Run(0.3f, 0.1f);
		Assert.Equal("Menu", SceneManager.GetActiveScene().name);

		ClickButton("Play");
		Host.Frame(0.1f);
		// The loading texture is drawn on the frame after the Play click, and the level is active
		// one frame later.
		Assert.Contains(Host.Drawn, d => d.texture == loading);
		Host.Frame(0.1f);
		Assert.Equal("Level", SceneManager.GetActiveScene().name);
		// first.menu was cleared by the designer, so the manager found this menu manager itself,
		// and it is disabled while in the level.
		Assert.False(first.menu.enabled);

		// Reloading Menu builds its objects again, yet exactly one scene manager, menu manager and
		// music manager remain, and they are the first ones. The muted SFX state also carries
		// over.
		first.SwitchScene("Menu");
		Host.Run(0.3f, 0.1f);
		Assert.Equal("Menu", SceneManager.GetActiveScene().name);
		Assert.Same(first, Assert.Single(Object.FindObjectsOfType(typeof(at_SceneManager))));
		Assert.Same(first.menu, Assert.Single(Object.FindObjectsOfType(typeof(at_MenuManager))));
		Assert.True(first.menu.enabled);
		Assert.Same(first.musicObject, ((at_MusicManager)Assert.Single(Object.FindObjectsOfType(typeof(at_MusicManager)))).gameObject);
		Assert.True(Muted("SFX"));
		Assert.False(lamp.activeSelf);
	}

	[Fact]
	public void ACaptionsTriggerPlaysThroughTheSceneManagersCaptionsObjectUnlessCaptionsAreOff()
	{
		StartInMenu();
		// The first click turns captions off, so the trigger's line is not drawn. The second click
		// turns them back on, and the line appears as speaker and text joined by ": ".
		ClickButton("Captions");
		var caption = new at_CaptionsManager.Caption { captionSpeaker = "Guide", captionText = "Welcome", captionDuration = 2f };
		new GameObject("Line").AddComponent<at_CaptionsTrigger>().captions = new[] { caption };
		Host.Run(0.3f, 0.1f);
		Assert.DoesNotContain(Host.Drawn, d => d.text == "Guide: Welcome");

		ClickButton("Captions");
		Host.Frame(0.1f);
		Assert.Contains(Host.Drawn, d => d.text == "Guide: Welcome");
	}

	[Fact]
	public void AMenuTriggerActivatesItsTargetWhenTheButtonIsPressedOrFollowsItsState()
	{
		StartInMenu();
		ClickButton("SFX");
		var lamp = Play.Inactive("Lamp");
		lamp.AddComponent<at_LogTrigger>().logString = "Lamp on";
		var follower = new GameObject("Follower").AddComponent<at_MenuTrigger>();
		follower.menuManager = Object.FindObjectOfType<at_MenuManager>();
		follower.buttonControls = new[] { new at_MenuTrigger.ButtonControl { buttonLabel = "Voice", buttonAction = at_MenuTrigger.ButtonAct.activeMatchPress, targetObject = lamp } };
		var door = new GameObject("Door");
		door.SetActive(false);
		var trigger = new GameObject("Trigger").AddComponent<at_MenuTrigger>();
		trigger.menuManager = Object.FindObjectOfType<at_MenuManager>();
		// No buttonAction is set, so the default applies. The door starts inactive and must stay
		// so until Music is pressed.
		trigger.buttonControls = new[] { new at_MenuTrigger.ButtonControl { buttonLabel = "Music", targetObject = door } };
		var unmatched = new GameObject("Unmatched").AddComponent<at_MenuTrigger>();
		unmatched.menuManager = trigger.menuManager;
		// Jump names no menu button, and this trigger is expected to disable itself.
		unmatched.buttonControls = new[] { new at_MenuTrigger.ButtonControl { buttonLabel = "Jump", targetObject = door } };
		Host.Run(0.2f, 0.1f);
		Assert.False(door.activeSelf);
		Assert.False(unmatched.enabled);
		// The inactive lamp's log trigger has not fired before Voice is pressed.
		Assert.DoesNotContain(Host.Log, l => l.Contains("Lamp on"));

		ClickButton("Music");
		Host.Frame(0.1f);
		Assert.True(door.activeSelf);
		ClickButton("Voice");
		Host.Run(0.2f, 0.1f);
		Assert.True(lamp.activeSelf);
	}

	[Fact]
	public void AnOptionsManagerDestroysTheObjectsOfEachOptionsState()
	{
		StartInMenu();
		ClickButton("Voice");
		GameObject narrator = null, subtitles = null, bystander = null;
		// Replaces the Level builder that StartInMenu registered, so this one runs on the switch
		// below.
		Host.RegisterScene("Level", () =>
		{
			narrator = new GameObject("Narrator");
			subtitles = new GameObject("Subtitles");
			bystander = new GameObject("Unchecked");
			new GameObject("Options").AddComponent<at_OptionsManager>().options = new[]
			{
				new at_OptionsManager.OptionConfig { optionLabel = "Voice", optionOnDestroy = new[] { narrator }, optionOffDestroy = new[] { subtitles } },
				new at_OptionsManager.OptionConfig { optionLabel = "SFX", optionOnDestroy = new[] { bystander }, optionOffDestroy = new GameObject[0] },
			};
		});
		Object.FindObjectOfType<at_SceneManager>().SwitchScene("Level");
		Host.Run(0.4f, 0.1f);

		// Voice was clicked once, so its optionOnDestroy objects are destroyed and its
		// optionOffDestroy objects are kept. SFX was never clicked, so the bystander survives.
		// UnityEngine.Object compares equal to null once destroyed.
		Assert.True(narrator == null);
		Assert.False(subtitles == null);
		Assert.False(bystander == null);
	}

	[Fact]
	public void ASceneTriggerSwitchesSceneAfterItsDelayAndWithoutASceneManagerStaysOff()
	{
		StartInMenu();
		var trigger = new GameObject("Exit").AddComponent<at_SceneTrigger>();
		trigger.sceneName = "Level";
		trigger.relayDelay = 0.5f;
		// Levle is a misspelling that names no registered scene. The scene still ends at Level.
		new GameObject("Typo").AddComponent<at_SceneTrigger>().sceneName = "Levle";
		// 0.4 s is short of the 0.5 s delay, so the scene is still Menu and no loading screen has
		// been drawn.
		Host.Run(0.4f, 0.1f);
		Assert.Equal("Menu", SceneManager.GetActiveScene().name);
		Assert.DoesNotContain(Host.Drawn, d => d.texture == loading);
		Host.Run(0.5f, 0.1f);
		Assert.Equal("Level", SceneManager.GetActiveScene().name);

		// After the reset no scene manager exists, so the lone trigger logs an error on Start and
		// disables itself.
		Host.Reset();
		var lone = new GameObject("Exit").AddComponent<at_SceneTrigger>();
		lone.sceneName = "Level";
		Host.Frame(0.1f);
		Assert.False(lone.enabled);
		Assert.Contains(Host.Log, l => l.StartsWith("Error: --- SceneTrigger [Start]"));
	}

	[Fact]
	public void ASceneAttractionDisablesTheMenuAndLoadsTheAttractSceneAfterItsDelay()
	{
		StartInMenu();
		Host.RegisterScene("Attract", () => new GameObject("Trailer"));
		var attraction = new GameObject("Idle").AddComponent<at_SceneAttraction>();
		attraction.attractScene = "Attract";
		attraction.attractDelay = 1f;
		// 0.8 s is short of the 1 s delay. After 0.4 s more, the Attract scene is active and the
		// carried-over menu manager is disabled.
		Host.Run(0.8f, 0.1f);
		Assert.Equal("Menu", SceneManager.GetActiveScene().name);
		Host.Run(0.4f, 0.1f);

		Assert.Equal("Attract", SceneManager.GetActiveScene().name);
		Assert.False(Object.FindObjectOfType<at_MenuManager>().enabled);
	}

	[Fact]
	public void ALockedObjectIsHeldWhereItWasPlaced()
	{
		Host.Reset();
		var statue = new GameObject("Statue");
		statue.transform.position = new Vector3(1f, 2f, 3f);
		statue.transform.localScale = new Vector3(2f, 2f, 2f);
		statue.AddComponent<at_LockGameObject>();
		// The first frame records the placement. The move and rescale after it are undone by the
		// next frame.
		Host.Frame(0.1f);
		statue.transform.Translate(new Vector3(5f, 0f, 0f));
		statue.transform.localScale = Vector3.one;
		Host.Frame(0.1f);

		Assert.Equal(new Vector3(1f, 2f, 3f), statue.transform.position);
		Assert.Equal(new Vector3(2f, 2f, 2f), statue.transform.localScale);
	}
}
