// The host's part: registers one small scene built from the components as a designer would set
// them up, loads it, runs frames through the engine stand-in and prints what the components did.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
	static GameObject door, lamp, crate;

	static void BuildHall()
	{
		// A menu with one toggle, tracked by the scene manager as the music option
		var menu = new GameObject("Menu").AddComponent<at_MenuManager>();
		menu.buttons = new[]
		{
			new at_MenuManager.MenuButton { buttonLabel = "Music On", buttonAltLabel = "Music Off", buttonTooltip = "Mute the music", buttonLeft = 0.05f, buttonTop = 0.05f, buttonWidth = 0.2f, buttonHeight = 0.08f }
		};
		var sceneManager = new GameObject("SceneManager").AddComponent<at_SceneManager>();
		sceneManager.menu = menu;
		sceneManager.controls.Add(new at_SceneManager.ButtonHandle { buttonLabel = "Music On", option = at_SceneManager.OptionMap.Music });

		// An event manager whose one step opens the door and lights the lamp, fed by a series
		door = new GameObject("Door");
		lamp = new GameObject("Lamp");
		lamp.SetActive(false);
		var events = new GameObject("Events").AddComponent<at_EventManager>();
		events.eventSteps.Add(new at_EventManager.Step { eventLabel = "Open", objectsToActivate = new List<GameObject> { lamp }, objectsToDeactivate = new List<GameObject> { door } });
		var series = new GameObject("Series").AddComponent<at_EventSeries>();
		series.eventManager = events.gameObject;
		series.eventSequence = new[] { new at_EventSeries.eStep { eventStep = 0, eventDelay = 1f } };

		// A crate that slides to its target
		var target = new GameObject("CrateTarget");
		target.transform.position = new Vector3(0f, 0f, 4f);
		crate = new GameObject("Crate");
		var mover = crate.AddComponent<at_MoverSingle>();
		mover.moveTarget = target;
		mover.moveDelay = 0.5f;
		mover.moveDuration = 2f;
	}

	static void Main()
	{
		Host.Reset();
		Host.RegisterScene("Hall", BuildHall);
		SceneManager.LoadScene("Hall");
		Console.WriteLine("Loaded scene " + SceneManager.GetActiveScene().name);

		for (int frame = 1; frame <= 30; frame++)
		{
			// The player clicks the menu's button once, a second and a half in
			if (frame == 15) Host.Click(0.1f * Screen.width, 0.08f * Screen.height);
			Host.Frame(0.1f);
			if (frame % 5 != 0) continue;
			Console.WriteLine($"t={Time.timeSinceLevelLoad:F1}s  door {(door.activeSelf ? "on" : "off")}, lamp {(lamp.activeSelf ? "on" : "off")}, crate at {crate.transform.position}");
			foreach (Host.Drawing drawing in Host.Drawn)
				if (drawing.control == "Button") Console.WriteLine("        menu drew button \"" + drawing.text + "\"");
		}

		var music = UnityEngine.Object.FindObjectOfType<at_MusicManager>();
		Console.WriteLine("Music object " + music.name + " muted: " + music.GetComponent<AudioSource>().mute);
		foreach (string line in Host.Log) Console.WriteLine("Log " + line);
	}
}
