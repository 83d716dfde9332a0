/*
 * Drives the event and trigger components: each test builds objects in a Play.Scene callback, then
 * steps time with Host.Frame and Host.Run or sends physics messages with Host.SendTrigger, and
 * checks which objects are active, which components are enabled and what was logged. The Events
 * helper builds a manager whose single step 0 turns a lamp on and a door off, so several tests
 * read the door's state to tell whether step 0 ran. Objects created inactive through Play.Inactive
 * are later switched on by the tests to fire components that act when activated. Random and
 * interval tests check statistical ranges over many frames rather than exact picks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class EventTests
{
	/// <summary>
	/// Builds a manager with exactly one step, index 0, so any other index is out of range.
	/// </summary>
	static at_EventManager Events(GameObject door, GameObject lamp)
	{
		var events = new GameObject("Events").AddComponent<at_EventManager>();
		events.eventSteps.Add(new at_EventManager.Step { objectsToActivate = new List<GameObject> { lamp }, objectsToDeactivate = new List<GameObject> { door } });
		return events;
	}

	[Fact]
	public void AnEventStepSwitchesItsObjectsOnAndOff()
	{
		GameObject door = null, lamp = null;
		Play.Scene(() =>
		{
			door = new GameObject("Door");
			lamp = Play.Inactive("Lamp");
			var series = new GameObject("Series").AddComponent<at_EventSeries>();
			series.eventManager = Events(door, lamp).gameObject;
			series.eventSequence = new[] { new at_EventSeries.eStep { eventStep = 0, eventDelay = 0.5f } };
		});
		// At 0.4s the 0.5s event delay hasn't passed: the door is still on and the lamp still off.
		Host.Run(0.4f, 0.1f);
		Assert.True(door.activeSelf);
		Assert.False(lamp.activeSelf);

		// At 0.7s step 0 has run.
		Host.Run(0.3f, 0.1f);
		Assert.False(door.activeSelf);
		Assert.True(lamp.activeSelf);
	}

	[Fact]
	public void AnOutOfRangeStepIsIgnoredAndAScriptsOnlyStepLeavesTheObjectActive()
	{
		GameObject door = null, lamp = null;
		at_EventManager events = null;
		Play.Scene(() =>
		{
			door = new GameObject("Door");
			door.AddComponent<at_LockGameObject>();
			lamp = new GameObject("Lamp");
			events = Events(door, lamp);
			// With affectScriptsOnly set, the assertions below expect step 0 to leave the door
			// active and disable its at_LockGameObject component instead.
			events.eventSteps[0].affectScriptsOnly = true;
		});
		Host.Frame(0.1f);
		// Index 1 doesn't exist in a one-step manager: the request is logged and changes nothing.
		events.RequestEventStep(1);
		Assert.True(door.GetComponent<at_LockGameObject>().enabled);
		Assert.Contains(Host.Log, l => l.Contains("Event Step 1 which is out of range"));

		events.RequestEventStep(0);
		Assert.True(door.activeSelf);
		Assert.False(door.GetComponent<at_LockGameObject>().enabled);
	}

	[Fact]
	public void AnEventSingleFiresOnACharacterEnteringItsVolume()
	{
		GameObject door = null, volume = null, gate = null, timed = null;
		Play.Scene(() =>
		{
			door = new GameObject("Door");
			volume = Play.Volume("Doorway");
			volume.AddComponent<at_EventSingle>().eventManager = Events(door, Play.Inactive("Lamp")).gameObject;
			gate = new GameObject("Gate");
			timed = Play.Volume("Timed");
			var single = timed.AddComponent<at_EventSingle>();
			single.eventManager = Events(gate, Play.Inactive("Flag")).gameObject;
			single.relayOnActivate = true;
			single.relayDelay = 1f;
		});
		Host.Frame(0.1f);
		// A crate's plain collider is not a character, so the door stays on.
		Host.SendTrigger(volume, "OnTriggerEnter", new GameObject("Crate").AddComponent<Collider>());
		Assert.True(door.activeSelf);
		var player = new GameObject("Player").AddComponent<CharacterController>();
		// A CharacterController entering the volume runs step 0.
		Host.SendTrigger(volume, "OnTriggerEnter", player);
		Assert.False(door.activeSelf);

		// Relaying on activation, it waits out its delay whoever enters its volume
		Host.SendTrigger(timed, "OnTriggerEnter", player);
		// Right after entry the gate is still on, because the 1s relay delay hasn't passed.
		Assert.True(gate.activeSelf);
		Host.Run(1f, 0.1f);
		Assert.False(gate.activeSelf);
	}

	[Fact]
	public void AnEventSingleWhoseValidColliderHasNoColliderTakesAnyCapsuleAndA2DOneAnyCollider2D()
	{
		GameObject door = null, gate = null, volume = null, volume2D = null;
		Play.Scene(() =>
		{
			door = new GameObject("Door");
			gate = new GameObject("Gate");
			volume = Play.Volume("Doorway");
			var single = volume.AddComponent<at_EventSingle>();
			single.eventManager = Events(door, Play.Inactive("Lamp")).gameObject;
			// Ghost has no collider component, so startup logs that any capsule collider will be
			// accepted instead.
			single.validCollider = new GameObject("Ghost");
			volume2D = new GameObject("Gateway");
			volume2D.AddComponent<Collider2D>().isTrigger = true;
			var single2D = volume2D.AddComponent<at_EventSingle>();
			single2D.configureFor2D = true;
			single2D.eventManager = Events(gate, Play.Inactive("Flag")).gameObject;
		});
		Host.Frame(0.1f);
		Assert.Contains(Host.Log, l => l.Contains("Valid Collider has no collider component. Will validate any capsule collider."));
		Host.SendTrigger(volume, "OnTriggerEnter", new GameObject("Player").AddComponent<CapsuleCollider>());
		Assert.False(door.activeSelf);
		// The volume set up for 2D ignores a 3D OnTriggerEnter, even from a capsule.
		Host.SendTrigger(volume2D, "OnTriggerEnter", new GameObject("Ball").AddComponent<CapsuleCollider>());
		Assert.True(gate.activeSelf);
		// Only OnTriggerEnter2D from a Collider2D runs the 2D volume's step.
		Host.SendTrigger(volume2D, "OnTriggerEnter2D", new GameObject("Ball2D").AddComponent<Collider2D>());
		Assert.False(gate.activeSelf);
	}

	[Fact]
	public void ACounterTriggerActivatesItsTargetWhenItsValidColliderHasEnteredOrItHasBeenActivatedEnoughTimes()
	{
		GameObject exit = null, volume = null, player = null, vault = null, lever = null, hatch = null, hatchway = null;
		at_CounterTrigger lone = null, blind = null;
		Play.Scene(() =>
		{
			vault = Play.Inactive("Vault");
			lever = Play.Inactive("Lever");
			var pulls = lever.AddComponent<at_CounterTrigger>();
			pulls.countOnActivate = true;
			pulls.targetCount = 3;
			pulls.activateOnComplete = vault;
			blind = Play.Volume("Blind").AddComponent<at_CounterTrigger>();
			// exit is shared by blind and counter; blind's validCollider has no collider and is
			// expected to disable it.
			blind.activateOnComplete = exit = Play.Inactive("Exit");
			blind.validCollider = new GameObject("Ghost");
			player = new GameObject("Player");
			player.AddComponent<CharacterController>();
			volume = Play.Volume("Gate");
			var counter = volume.AddComponent<at_CounterTrigger>();
			counter.targetCount = 2;
			counter.activateOnComplete = exit;
			counter.validCollider = player;
			// Lone is given no settings and is expected to disable itself at startup.
			lone = new GameObject("Lone").AddComponent<at_CounterTrigger>();
			hatchway = Play.Volume("Hatchway");
			hatchway.AddComponent<at_CounterTrigger>().activateOnComplete = hatch = Play.Inactive("Hatch");
		});
		Host.Frame(0.1f);
		Assert.False(lone.enabled);
		Assert.False(blind.enabled);
		var crate = new GameObject("Crate").AddComponent<Collider>();
		// One valid entry from the player, then the crate (which isn't counted) on the counter and
		// on the disabled blind volume; the exit stays off with the count at 1 of 2.
		Host.SendTrigger(volume, "OnTriggerEnter", player.GetComponent<Collider>());
		Host.SendTrigger(volume, "OnTriggerEnter", crate);
		Host.SendTrigger(blind.gameObject, "OnTriggerEnter", crate);
		Assert.False(exit.activeSelf);
		// The player's second entry reaches targetCount 2 and activates the exit.
		Host.SendTrigger(volume, "OnTriggerEnter", player.GetComponent<Collider>());
		Assert.True(exit.activeSelf);

		// With no Valid Collider only a character counts
		Host.SendTrigger(hatchway, "OnTriggerEnter", crate);
		Assert.False(hatch.activeSelf);
		Host.SendTrigger(hatchway, "OnTriggerEnter", player.GetComponent<Collider>());
		Assert.True(hatch.activeSelf);

		// Count On Activate: each activation counts once and the lever switches itself off after it
		for (int pull = 1; pull <= 3; pull++)
		{
			Assert.False(vault.activeSelf);
			// Each reactivation of the lever counts once; the vault comes on only after the third
			// of targetCount 3.
			lever.SetActive(true);
			Host.Frame(0.1f);
			Assert.False(lever.activeSelf);
		}
		Assert.True(vault.activeSelf);
	}

	[Fact]
	public void AnIntervalTriggerActivatesItsTargetAtEachIntervalAndRangedOnesWithinTheirVariance()
	{
		GameObject bell = null, drip = null;
		at_IntervalTrigger unset = null;
		Play.Scene(() =>
		{
			bell = Play.Inactive("Bell");
			var regular = new GameObject("Clock").AddComponent<at_IntervalTrigger>();
			regular.interval = 1f;
			regular.activateOnTrigger = bell;
			drip = Play.Inactive("Drip");
			var ranged = new GameObject("Tap").AddComponent<at_IntervalTrigger>();
			ranged.intervalMode = at_IntervalTrigger.IntervalMode.Range;
			ranged.interval = 1f;
			ranged.intervalVariance = 0.5f;
			ranged.activateOnTrigger = drip;
			unset = new GameObject("Unset").AddComponent<at_IntervalTrigger>();
			unset.intervalMode = at_IntervalTrigger.IntervalMode.Gaussian;
			unset.activateOnTrigger = bell;
		});
		var rings = new List<float>();
		var drips = new List<float>();
		// 300 frames of 0.05s cover 15s; each target is switched off right after it is seen on, so
		// the next activation can be counted.
		for (int frame = 0; frame < 300; frame++)
		{
			Host.Frame(0.05f);
			if (bell.activeSelf) { rings.Add(Time.time); bell.SetActive(false); }
			if (drip.activeSelf) { drips.Add(Time.time); drip.SetActive(false); }
		}
		// Gaussian mode with no interval set is expected to disable itself.
		Assert.False(unset.enabled);
		// A 1s interval over 15s is expected to ring 14 times, with each gap between 0.99s and
		// 1.06s.
		Assert.Equal(14, rings.Count);
		Assert.All(rings.Zip(rings.Skip(1), (a, b) => b - a), gap => Assert.InRange(gap, 0.99f, 1.06f));
		// The ranged tap, interval 1s and variance 0.5s, must keep every gap between 0.7s and 1.3s
		// and fire 11 to 20 times.
		Assert.All(drips.Zip(drips.Skip(1), (a, b) => b - a), gap => Assert.InRange(gap, 0.7f, 1.3f));
		Assert.InRange(drips.Count, 11, 20);
	}

	[Fact]
	public void LogicalTriggersActivateTheirTargetsByTheStatesOfTheirKeys()
	{
		var targets = new Dictionary<at_LogicalTrigger.LogicalMode, GameObject>();
		GameObject on = null, off = null;
		Play.Scene(() =>
		{
			on = new GameObject("On");
			off = Play.Inactive("Off");
			foreach (at_LogicalTrigger.LogicalMode mode in System.Enum.GetValues(typeof(at_LogicalTrigger.LogicalMode)))
			{
				var logic = new GameObject(mode.ToString()).AddComponent<at_LogicalTrigger>();
				logic.logicMode = mode;
				// Not gets only the inactive Off key; And, Or and Xor get On (active) and Off
				// (inactive). With one key true and one false, And is false and Or and Xor are
				// true, and Not of a false key is true.
				logic.logicalKeyObjects = mode == at_LogicalTrigger.LogicalMode.Not ? new[] { off } : new[] { on, off };
				logic.logicalTarget = targets[mode] = new GameObject(mode + " target");
				// Targets start active, so deactivateIfFalse is what lets the And target be seen
				// as off.
				logic.deactivateIfFalse = true;
			}
		});
		Host.Frame(0.1f);
		Assert.True(targets[at_LogicalTrigger.LogicalMode.Not].activeSelf);
		Assert.False(targets[at_LogicalTrigger.LogicalMode.And].activeSelf);
		Assert.True(targets[at_LogicalTrigger.LogicalMode.Or].activeSelf);
		Assert.True(targets[at_LogicalTrigger.LogicalMode.Xor].activeSelf);
	}

	[Fact]
	public void AnExhaustiveRandomTriggerPicksEachTargetOnceThenActivatesItsCompletion()
	{
		GameObject[] targets = null;
		GameObject picker = null, done = null;
		Play.Scene(() =>
		{
			targets = new[] { Play.Inactive("A"), Play.Inactive("B"), Play.Inactive("C") };
			done = Play.Inactive("Done");
			picker = new GameObject("Picker");
			var random = picker.AddComponent<at_RandomTrigger>();
			random.targetArray = targets;
			random.triggerOnComplete = done;
			random.resetOnTrigger = true;
		});
		var picks = new List<GameObject>();
		for (int i = 0; i < 3; i++)
		{
			// The picker switches itself off after each pick, so it is switched back on for the
			// next one.
			if (i > 0) picker.SetActive(true);
			Host.Frame(0.1f);
			Assert.False(picker.activeSelf);
			picks.Add(Assert.Single(targets, t => t.activeSelf));
			picks.Last().SetActive(false);
			// The completion object comes on only with the third pick, once every target has been
			// used.
			Assert.Equal(i == 2, done.activeSelf);
		}
		// Sorting both lists by name shows each of the three targets was picked exactly once.
		Assert.Equal(targets.OrderBy(t => t.name), picks.OrderBy(t => t.name));
	}

	[Fact]
	public void ANoRepeatRandomTriggerNeverPicksTheSameTargetTwiceInARowAndARepeatingOnePicksEachAsOften()
	{
		GameObject[] targets = null;
		GameObject picker = null;
		// Rebuilds the scene with a fresh picker over new targets named by the arguments.
		void Picker(at_RandomTrigger.RandMode mode, params string[] names)
		{
			Play.Scene(() =>
			{
				targets = names.Select(Play.Inactive).ToArray();
				picker = new GameObject("Picker");
				var random = picker.AddComponent<at_RandomTrigger>();
				random.selectionMode = mode;
				random.targetArray = targets;
				// deactivateUnselected leaves only the current pick active, so exactly one target
				// is on after each frame.
				random.deactivateUnselected = true;
				random.resetOnTrigger = true;
			});
		}
		Picker(at_RandomTrigger.RandMode.RandomNoRepeat, "A", "B");
		GameObject last = null;
		for (int i = 0; i < 10; i++)
		{
			if (i > 0) picker.SetActive(true);
			Host.Frame(0.1f);
			var pick = Assert.Single(targets, t => t.activeSelf);
			Assert.NotSame(last, pick);
			last = pick;
		}

		// Random Repeat: the middle one of three targets is picked about a third of the time
		Picker(at_RandomTrigger.RandMode.RandomRepeat, "A", "B", "C");
		int middle = 0;
		// 1200 picks among three targets give an expected 400 for the middle one; 300 to 500
		// allows for random spread.
		for (int i = 0; i < 1200; i++)
		{
			if (i > 0) picker.SetActive(true);
			Host.Frame(0.1f);
			if (targets[1].activeSelf) middle++;
		}
		Assert.InRange(middle, 300, 500);
	}

	[Fact]
	public void AMathRelayWritesTheResultOfItsOperationIntoTheDestinationFieldOnEachActivation()
	{
		at_CounterTrigger counter = null;
		at_MathRelay broken = null, reload = null;
		GameObject click = null, echoed = null;
		Play.Scene(() =>
		{
			var clock = new GameObject("Clock").AddComponent<at_IntervalTrigger>();
			clock.interval = 1.5f;
			counter = new GameObject("Counter").AddComponent<at_CounterTrigger>();
			var relay = new GameObject("Relay").AddComponent<at_MathRelay>();
			relay.scriptSource = clock;
			relay.propertySource = "interval";
			relay.operation = at_MathRelay.MathOperation.Multiplication;
			relay.operationValue = 2f;
			relay.scriptDestination = counter;
			relay.propertyDestination = "targetCount";
			// Broken names a source script but no property, so it logs that its Property Source is
			// invalid.
			broken = new GameObject("Broken").AddComponent<at_MathRelay>();
			broken.scriptSource = clock;
			// Echo sets no operation and no destination property, and its completion object is
			// still expected to come on.
			var echo = new GameObject("Echo").AddComponent<at_MathRelay>();
			echo.scriptSource = clock;
			echo.propertySource = "interval";
			echo.scriptDestination = counter;
			echo.activateOnComplete = echoed = Play.Inactive("Echoed");
			// Reload starts inactive, so it does nothing until the loop switches it on.
			reload = Play.Inactive("Reload").AddComponent<at_MathRelay>();
			reload.scriptSource = reload.scriptDestination = counter;
			reload.propertySource = reload.propertyDestination = "targetCount";
			reload.operationValue = 1f;
			reload.resetOnComplete = true;
			reload.activateOnComplete = click = Play.Inactive("Click");
		});
		Host.Frame(0.1f);
		// The relay multiplies the 1.5 interval by 2 and writes 3 into targetCount.
		Assert.Equal(3, counter.targetCount);
		Assert.Contains(Host.Log, l => l.Contains("Broken Property Source is invalid. Aborting."));
		Assert.True(echoed.activeSelf);

		// Reset On Complete: each activation adds one, activates the completion object and switches the relay off
		for (int ammo = 4; ammo <= 6; ammo++)
		{
			click.SetActive(false);
			reload.gameObject.SetActive(true);
			Host.Frame(0.1f);
			// targetCount goes 3 from the first relay, then 4, 5 and 6 as each activation adds 1.
			Assert.Equal(ammo, counter.targetCount);
			Assert.True(click.activeSelf);
		}
	}

	[Fact]
	public void AnInputRelayActivatesObjectsWhileAKeyIsHeldAndOnAButtonPress()
	{
		GameObject torch = null, flare = null;
		at_InputRelay relay = null;
		Play.Scene(() =>
		{
			torch = Play.Inactive("Torch");
			flare = Play.Inactive("Flare");
			relay = new GameObject("Relay").AddComponent<at_InputRelay>();
			relay.inputs = new[]
			{
				new at_InputRelay.InputPair { buttonName = "t", objectToActivate = torch, deactivateOnRelease = true, useVirtualButtons = false },
				new at_InputRelay.InputPair { buttonName = "Jump", objectToActivate = flare, firstPressOnly = true },
				new at_InputRelay.InputPair { buttonName = "Jumpp", objectToActivate = flare },
			};
		});
		Host.Frame(0.1f);
		// An unknown button name, Jumpp, is expected to be cleared to an empty string after the
		// first frame.
		Assert.Equal("", relay.inputs[2].buttonName);
		Host.Press("t");
		// Holding t for two frames turns the torch on; releasing it turns the torch off because of
		// deactivateOnRelease.
		Host.Frame(0.1f);
		Host.Frame(0.1f);
		Assert.True(torch.activeSelf);
		Host.Release("t");
		Host.Frame(0.1f);
		Assert.False(torch.activeSelf);
		// The flare stays off while only t is used.
		Assert.False(flare.activeSelf);
		Host.Press("Jump");
		Host.Frame(0.1f);
		Assert.True(flare.activeSelf);
	}

	[Fact]
	public void AScriptTriggerCallsItsMethodWithTheParsedValueAfterItsDelay()
	{
		GameObject door = null;
		at_ScriptTrigger typo = null;
		Play.Scene(() =>
		{
			door = new GameObject("Door");
			var events = Events(door, Play.Inactive("Lamp"));
			var call = Play.Volume("Call").AddComponent<at_ScriptTrigger>();
			call.receiverObject = events.gameObject;
			call.methodToCall = "RequestEventStep";
			call.valueType = at_ScriptTrigger.ValueType.Integer;
			call.valueToPass = "0";
			call.relayOnActivate = true;
			call.relayDelay = 0.5f;
			typo = new GameObject("Typo").AddComponent<at_ScriptTrigger>();
			typo.receiverObject = events.gameObject;
			// A method name written with parentheses is expected to leave the trigger disabled.
			typo.methodToCall = "RequestEventStep()";
			typo.relayOnActivate = true;
		});
		Host.Frame(0.1f);
		// Relaying on activation, it waits out its delay whoever enters its volume
		Host.SendTrigger(GameObject.Find("Call"), "OnTriggerEnter", new GameObject("Player").AddComponent<CharacterController>());
		// At 0.4s after entry the 0.5s delay still holds the call back, so the door is on.
		Host.Run(0.4f, 0.1f);
		Assert.True(door.activeSelf);
		Assert.False(typo.enabled);
		// By 0.6s RequestEventStep(0) has run and the door is off.
		Host.Run(0.2f, 0.1f);
		Assert.False(door.activeSelf);
	}

	[Fact]
	public void AToolSetupWritesItsValueIntoTheNamedFieldAfterItsDelay()
	{
		at_IntervalTrigger clock = null;
		at_ToolSetup wrong = null, lost = null;
		at_EconomyManager vault = null;
		at_EconomyTrigger payout = null;
		at_MathRelay relay = null;
		Play.Scene(() =>
		{
			clock = new GameObject("Clock").AddComponent<at_IntervalTrigger>();
			var setup = new GameObject("Setup").AddComponent<at_ToolSetup>();
			setup.tool = clock;
			setup.setupDelay = 0.5f;
			setup.propertyName = "interval";
			setup.propertyType = at_ToolSetup.PropType.Float;
			setup.floatInput = 4f;
			wrong = new GameObject("Wrong").AddComponent<at_ToolSetup>();
			wrong.tool = clock;
			// The clock has no field by this name, so this setup is expected to disable itself.
			wrong.propertyName = "period";

			// A script found by name is the object's one of the field's type; a field of a base script type takes any script
			var bank = new GameObject("Bank");
			bank.AddComponent<at_LockGameObject>();
			vault = bank.AddComponent<at_EconomyManager>();
			payout = Play.Inactive("Payout").AddComponent<at_EconomyTrigger>();
			// Only the last link, looking for a Nobody that isn't in the scene, stays in lost; it
			// is expected to disable itself.
			foreach (string input in new[] { "Bank", "Nobody" })
			{
				var link = new GameObject("Link to " + input).AddComponent<at_ToolSetup>();
				link.tool = payout;
				link.setupDelay = 0.5f;
				link.propertyName = "economyManager";
				link.propertyType = at_ToolSetup.PropType.Script;
				link.findInputByName = true;
				link.inputName = input;
				lost = link;
			}
			relay = Play.Inactive("Relay").AddComponent<at_MathRelay>();
			var source = new GameObject("Source").AddComponent<at_ToolSetup>();
			source.tool = relay;
			source.propertyName = "scriptSource";
			source.propertyType = at_ToolSetup.PropType.Script;
			// The source setup is given its script directly, with no name lookup and no delay set.
			source.scriptInput = clock;
		});
		Host.Run(0.4f, 0.1f);
		// At 0.4s the 0.5s setup delay hasn't passed, so the clock's interval, never set by the
		// test, is still 0.
		Assert.Equal(0f, clock.interval);
		Assert.False(wrong.enabled);
		Assert.False(lost.enabled);
		Host.Run(0.3f, 0.1f);
		// By 0.7s the float, the Bank's at_EconomyManager (not its at_LockGameObject) and the
		// clock script have all been written.
		Assert.Equal(4f, clock.interval);
		Assert.Same(vault, payout.economyManager);
		Assert.Same(clock, relay.scriptSource);
	}

	[Fact]
	public void ALogTriggerLogsOnEnableAndOnDisableWithTheLevelTime()
	{
		GameObject marker = null;
		Play.Scene(() =>
		{
			marker = Play.Inactive("Marker");
			var log = marker.AddComponent<at_LogTrigger>();
			log.logString = "entered";
			log.logOnDeactivate = "left";
			log.timeStamp = true;
		});
		// The marker is switched on at 1.5s and off one second later at 2.5s; the log holds
		// exactly those two entries.
		Host.Run(1.5f, 0.1f);
		marker.SetActive(true);
		Host.Run(1f, 0.1f);
		marker.SetActive(false);
		Assert.Equal(new[] { "Log: [1.5s] entered", "Log: [2.5s] left" }, Host.Log);
	}

	[Fact]
	public void TypedCheatCodesActOnTheirObjectsAndAnEmptyCodeIsIgnored()
	{
		GameObject god = null, map = null;
		Play.Scene(() =>
		{
			god = Play.Inactive("God");
			map = new GameObject("Map");
			// map starts active and god inactive; the empty code must not fire on any key.
			new GameObject("Cheats").AddComponent<at_CheatManager>().codes = new[]
			{
				new at_CheatManager.CheatEvent { cheatCode = "", objectToTrigger = map },
				new at_CheatManager.CheatEvent { cheatCode = "iddqd", objectToTrigger = god },
				new at_CheatManager.CheatEvent { cheatCode = "idkfa", objectToTrigger = map, cheatAction = at_CheatManager.cheatAction.Toggle },
			};
		});
		// Types a stray x, then iddqd, which turns god on, then idkfa, which toggles map off, one
		// character per frame.
		foreach (char c in "xiddqdidkfa")
		{
			Host.Type(c.ToString());
			Host.Frame(0.1f);
		}
		Assert.True(god.activeSelf);
		Assert.False(map.activeSelf);
	}

	[Fact]
	public void ADistanceMeasureKeepsTheDistanceBetweenItsObjects()
	{
		at_DistanceMeasure measure = null;
		GameObject end = null;
		Play.Scene(() =>
		{
			measure = new GameObject("Tape").AddComponent<at_DistanceMeasure>();
			measure.startMeasure = new GameObject("Start");
			measure.endMeasure = end = new GameObject("End");
			// Start stays at the origin, so End at (3, 4, 0) is 5 away.
			end.transform.position = new Vector3(3f, 4f, 0f);
		});
		Host.Frame(0.1f);
		Assert.Equal(5f, measure.distance, 4);
		// Moved to (0, 0, 2), End is 2 away, and the distance is updated on the next frame.
		end.transform.position = new Vector3(0f, 0f, 2f);
		Host.Frame(0.1f);
		Assert.Equal(2f, measure.distance, 4);
	}
}
