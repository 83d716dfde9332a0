/*
 * Runs the motion components through short scripted scenes and checks what they do to transforms,
 * animations, parents, spawned objects, time scale and velocities. Each test builds its objects
 * inside the Play.Scene callback, which resets the host and loads a one-scene world. References
 * are kept in locals that the lambda captures and the test reads afterwards. Time then moves
 * forward with Host.Frame or Host.Run, and the asserts read the results. Most timed checks are
 * placed a frame or more before or after a delay or duration edge, for example 0.4 s and 0.7 s
 * around a 0.5 s delay.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MotionTests
{
	/// <summary>
	/// Vectors match when they are less than 0.001 apart, so results of rotations and blends that
	/// carry floating-point error still pass. On failure the message prints both values.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 0.001f, "expected " + expected + ", got " + actual); }

	static GameObject At(string name, Vector3 position)
	{
		var go = new GameObject(name);
		go.transform.position = position;
		return go;
	}

	[Fact]
	public void AnAimLockFacesItsTargetAtOnceOrTurnsTowardItAtItsSpeed()
	{
		// These are assigned in the scene callback and used after Play.Scene returns, so every
		// assert depends on that callback having run during the scene load.
		GameObject turret = null, slow = null;
		Play.Scene(() =>
		{
			var target = At("Target", new Vector3(10f, 0f, 0f));
			turret = new GameObject("Turret");
			// useTurnSpeed is left unset, so the turret is expected to face the target at +X after
			// a single frame.
			turret.AddComponent<at_AimLock>().lookAtTarget = target;
			slow = new GameObject("Slow");
			var aim = slow.AddComponent<at_AimLock>();
			aim.lookAtTarget = target;
			aim.useTurnSpeed = true;
			// At PI/4 radians per second, one 1-second frame turns 45 degrees from the default +Z
			// forward. The second frame covers the remaining 45 degrees, which brings it to +X.
			aim.turnSpeed = Mathf.PI / 4f;
		});
		Host.Frame(1f);
		Near(new Vector3(1f, 0f, 0f), turret.transform.forward);
		Assert.Equal(45f, Vector3.Angle(new Vector3(0f, 0f, 1f), slow.transform.forward), 1);
		Host.Frame(1f);
		Near(new Vector3(1f, 0f, 0f), slow.transform.forward);
	}

	[Fact]
	public void AnAnimationSeriesPlaysEachStepOncePlusItsLoops()
	{
		Animation anim = null, late = null, slow = null;
		at_AnimationSeries ranged = null;
		Play.Scene(() =>
		{
			var hero = new GameObject("Hero");
			anim = hero.AddComponent<Animation>();
			var wave = new AnimationClip { name = "Wave" };
			var bow = new AnimationClip { name = "Bow" };
			anim.AddClip(wave, "Wave");
			anim.AddClip(bow, "Bow");
			var series = new GameObject("Series").AddComponent<at_AnimationSeries>();
			series.targetGO = hero;
			// Wave has one extra loop, so it plays twice before Bow, and Bow, with no loops, plays
			// once.
			series.animSeries = new[] { new at_AnimationSeries.AnimStep { animClip = wave, loops = 1 }, new at_AnimationSeries.AnimStep { animClip = bow } };
			// With a start delay, step 0 starts as the delay ends
			var villain = new GameObject("Villain");
			late = villain.AddComponent<Animation>();
			late.AddClip(wave, "Wave");
			var delayed = new GameObject("Delayed").AddComponent<at_AnimationSeries>();
			delayed.targetGO = villain;
			delayed.startDelay = 0.5f;
			delayed.animSeries = new[] { new at_AnimationSeries.AnimStep { animClip = wave, loops = 3 } };
			// A start delay range starts step 0 within it, also when enabled again
			var sloth = new GameObject("Sloth");
			slow = sloth.AddComponent<Animation>();
			slow.AddClip(wave, "Wave");
			slow.AddClip(bow, "Bow");
			ranged = new GameObject("Ranged").AddComponent<at_AnimationSeries>();
			ranged.targetGO = sloth;
			ranged.defaultIdle = bow;
			// Whatever value is picked from the 100 to 100.1 range, Wave starts inside that
			// window, and Bow is given as the idle clip until then.
			ranged.startDelay = 100f;
			ranged.maxStartDelay = 100.1f;
			ranged.animSeries = new[] { new at_AnimationSeries.AnimStep { animClip = wave } };
		});
		// At 0.8 s the delayed series is past its 0.5 s delay and is playing Wave.
		Host.Run(0.8f, 0.1f);
		Assert.True(late.IsPlaying("Wave"));
		// At 1.5 s the first series is still on Wave. One second later, at 2.5 s, it has moved on
		// to Bow.
		Host.Run(0.7f, 0.1f);
		Assert.True(anim.IsPlaying("Wave"));
		Host.Run(1f, 0.1f);
		Assert.True(anim.IsPlaying("Bow"));

		// The two passes check the delay range once from scene start and once after re-enabling.
		// Pass 0 ends at 2.5 + 97.8 = 100.3 s, just past the range. Pass 1 runs 100.3 s from the
		// re-enable.
		for (int pass = 0; pass < 2; pass++)
		{
			Host.Run(pass == 0 ? 97.8f : 100.3f, 0.1f);
			Assert.True(slow.IsPlaying("Wave"));
			Host.Run(1.5f, 0.1f);
			// Within 1.5 s of its single step starting, the series has turned itself off, and
			// setting enabled again must restart the delay.
			Assert.False(ranged.enabled);
			ranged.enabled = true;
		}
	}

	[Fact]
	public void ALookAtTriggerKeepsItsTargetActiveWhileTheObjectIsInTheCamerasView()
	{
		Camera eye = null;
		GameObject hint = null;
		Play.Scene(() =>
		{
			eye = new GameObject("Eye").AddComponent<Camera>();
			hint = new GameObject("Hint");
			// At z = 5 the statue sits straight ahead of a camera that starts with the default +Z
			// forward.
			var statue = At("Statue", new Vector3(0f, 0f, 5f));
			var look = statue.AddComponent<at_LookAtTrigger>();
			look.lookerCamera = eye;
			look.activateOnTrigger = hint;
		});
		Host.Frame(0.1f);
		Assert.True(hint.activeSelf);
		// A 60-degree yaw moves the statue off to the side, and the hint must be inactive after
		// the next frame.
		eye.transform.Rotate(new Vector3(0f, 60f, 0f));
		Host.Frame(0.1f);
		Assert.False(hint.activeSelf);
		// Behind the camera it is out of view too
		eye.transform.Rotate(new Vector3(0f, 120f, 0f));
		Host.Frame(0.1f);
		Assert.False(hint.activeSelf);
	}

	[Fact]
	public void AMoverSingleEndsOnItsTargetsPositionScaleAndRotation()
	{
		GameObject box = null;
		Play.Scene(() =>
		{
			box = new GameObject("Box");
			var target = At("Spot", new Vector3(10f, 0f, 0f));
			target.transform.localScale = new Vector3(2f, 2f, 2f);
			target.transform.eulerAngles = new Vector3(0f, 90f, 0f);
			var mover = box.AddComponent<at_MoverSingle>();
			mover.moveTarget = target;
			mover.moveDuration = 1f;
			// With easing at both ends, the midway check only asks for x strictly between 1 and 9,
			// not an exact fraction.
			mover.easeIn = mover.easeOut = true;
		});
		Host.Run(0.6f, 0.1f);
		Assert.InRange(box.transform.position.x, 1f, 9f);
		// At 1.2 s in total, the run is past the 1 s duration, so position, scale and rotation
		// must all equal the target's.
		Host.Run(0.6f, 0.1f);
		Near(new Vector3(10f, 0f, 0f), box.transform.position);
		Near(new Vector3(2f, 2f, 2f), box.transform.localScale);
		Near(new Vector3(0f, 90f, 0f), box.transform.eulerAngles);
	}

	[Fact]
	public void AMoverSeriesMovesThroughEachTargetInTurn()
	{
		GameObject cart = null, done = null;
		at_MoverSeries series = null;
		Play.Scene(() =>
		{
			cart = new GameObject("Cart");
			done = Play.Inactive("Done");
			series = cart.AddComponent<at_MoverSeries>();
			// Move A takes 1 s, and move B waits 0.5 s and then takes 1 s, so the series is done
			// by about 2.5 s.
			series.sequence = new[]
			{
				new at_MoverSeries.SimpleMove { moveTarget = At("A", new Vector3(0f, 0f, 4f)), moveDuration = 1f },
				new at_MoverSeries.SimpleMove { moveTarget = At("B", new Vector3(4f, 0f, 4f)), moveDuration = 1f, moveDelay = 0.5f },
			};
			series.activateOnComplete = done;
		});
		// At 1.2 s the cart has reached A and is inside B's 0.5 s wait, so it still sits on A.
		Host.Run(1.2f, 0.1f);
		Near(new Vector3(0f, 0f, 4f), cart.transform.position);
		// At 2.8 s both moves are done, and the completion object has been activated.
		Host.Run(1.6f, 0.1f);
		Near(new Vector3(4f, 0f, 4f), cart.transform.position);
		Assert.True(done.activeSelf);

		// Enabled again, it replays from its first pose and lands on the first target again
		series.enabled = true;
		// The cart begins this second run sitting on B, so being back on A after 1.2 s shows the
		// first move ran again.
		Host.Run(1.2f, 0.1f);
		Near(new Vector3(0f, 0f, 4f), cart.transform.position);
	}

	[Fact]
	public void AnObjectTetherPullsTheObjectBackToItsLength()
	{
		GameObject dog = null;
		Play.Scene(() =>
		{
			dog = At("Dog", new Vector3(9f, 0f, 0f));
			var leash = new GameObject("Leash").AddComponent<at_ObjectTether>();
			leash.tetherHitch = new GameObject("Post");
			leash.tetheredObject = dog;
			// The hitch is at the origin, so the dog starts 9 units out. The asserts imply a rest
			// length of 5: one frame moves the dog to 7, which is half of the 4-unit excess and
			// matches tension 0.5. Halving each frame, ten more frames leave about 0.002 of
			// excess, which lands inside 5 to 5.01.
			leash.tetherTension = 0.5f;
		});
		Host.Frame(0.1f);
		Near(new Vector3(7f, 0f, 0f), dog.transform.position);
		Host.Run(1f, 0.1f);
		Assert.InRange(dog.transform.position.x, 5f, 5.01f);
	}

	[Fact]
	public void AParentTriggerParentsKeepingTheWorldPoseAndAnotherUnparents()
	{
		GameObject cup = null, tray = null, drop = null;
		Play.Scene(() =>
		{
			cup = At("Cup", new Vector3(1f, 1f, 1f));
			tray = At("Tray", new Vector3(3f, 0f, 0f));
			var carry = new GameObject("Carry").AddComponent<at_ParentTrigger>();
			carry.targetGO = cup;
			carry.targetParent = tray;
			// With the 0.5 s delay, the check at 0.7 s comes after the parenting.
			carry.parentDelay = 0.5f;
			drop = Play.Inactive("Drop");
			// This trigger has no targetParent, and its object starts inactive, so it acts only
			// when drop is activated.
			drop.AddComponent<at_ParentTrigger>().targetGO = cup;
		});
		Host.Run(0.7f, 0.1f);
		Assert.Same(tray.transform, cup.transform.parent);
		// The cup keeps its world position of (1,1,1) when parented. Moving the tray by +2 on X
		// then carries it to (3,1,1).
		Near(new Vector3(1f, 1f, 1f), cup.transform.position);
		tray.transform.position = new Vector3(5f, 0f, 0f);
		Near(new Vector3(3f, 1f, 1f), cup.transform.position);

		drop.SetActive(true);
		Host.Run(0.2f, 0.1f);
		// Unparenting keeps the world position the tray had carried the cup to.
		Assert.Null(cup.transform.parent);
		Near(new Vector3(3f, 1f, 1f), cup.transform.position);
	}

	[Fact]
	public void ASpawnTriggerSpawnsItsPrefabAtTheTargetAndKeepsItsCap()
	{
		GameObject spawner = null;
		Play.Scene(() =>
		{
			var prefab = Host.NewPrefab("Crate");
			spawner = new GameObject("Spawner");
			var spawn = spawner.AddComponent<at_SpawnTrigger>();
			spawn.spawnPrefab = prefab;
			spawn.spawnTarget = At("Dock", new Vector3(0f, 2f, 0f));
			spawn.lifespan = 2f;
			spawn.maxAlive = 2;
			// The spawner object is expected to be inactive after its first spawn, and the loop
			// below reactivates it to spawn again.
			spawn.resetOnTrigger = true;
		});
		Host.Frame(0.1f);
		// The spawned copy is looked up by the prefab name with _spawn appended.
		var first = GameObject.Find("Crate_spawn");
		Near(new Vector3(0f, 2f, 0f), first.transform.position);
		Assert.False(spawner.activeSelf);
		// Two more spawns make three against a cap of 2, so the first crate must be gone, leaving
		// the two newer ones.
		for (int i = 0; i < 2; i++)
		{
			spawner.SetActive(true);
			Host.Frame(0.1f);
		}
		var alive = Object.FindObjectsOfType(typeof(at_SpawnLife));
		Assert.Equal(2, alive.Length);
		Assert.DoesNotContain(first.GetComponent<at_SpawnLife>(), alive);

		((at_SpawnLife)alive[0]).gameObject.SetActive(false);
		Host.Frame(0.1f);
		Assert.Single(Object.FindObjectsOfType(typeof(at_SpawnLife)));
		// After 2 s the 2 s lifespan has removed the last remaining spawned object.
		Host.Run(2f, 0.1f);
		Assert.Empty(Object.FindObjectsOfType(typeof(at_SpawnLife)));
	}

	[Fact]
	public void ATeleportTriggerMovesTheObjectOntoItsTargetAfterItsDelay()
	{
		GameObject player = null;
		Play.Scene(() =>
		{
			player = At("Player", new Vector3(1f, 0f, 1f));
			var exit = At("Exit", new Vector3(20f, 1f, 5f));
			exit.transform.eulerAngles = new Vector3(0f, 180f, 0f);
			var portal = new GameObject("Portal").AddComponent<at_TeleportTrigger>();
			portal.teleportObject = player;
			portal.teleportTargetObject = exit;
			portal.teleportDelay = 0.5f;
		});
		// At 0.4 s, before the 0.5 s delay, the player has not moved. At 0.7 s it has the exit's
		// position and its 180-degree yaw.
		Host.Run(0.4f, 0.1f);
		Near(new Vector3(1f, 0f, 1f), player.transform.position);
		Host.Run(0.3f, 0.1f);
		Near(new Vector3(20f, 1f, 5f), player.transform.position);
		Near(new Vector3(0f, 180f, 0f), player.transform.eulerAngles);
	}

	[Fact]
	public void ATimeDilatorSlowsLevelTimeForItsDurationThenRestoresIt()
	{
		Play.Scene(() =>
		{
			var slow = new GameObject("Slow").AddComponent<at_TimeDilator>();
			slow.timeDilation = 0.5f;
			slow.timeDilationDelay = 0.5f;
			slow.timeDilationDuration = 1f;
		});
		// After 0.7 s the 0.5 s delay has passed, and time scale is 0.5.
		Host.Run(0.7f, 0.1f);
		Assert.Equal(0.5f, Time.timeScale);
		float before = Time.timeSinceLevelLoad;
		Host.Frame(0.1f);
		// A 0.1 s frame at scale 0.5 adds 0.05 s to level time.
		Assert.Equal(0.05f, Time.timeSinceLevelLoad - before, 4);
		// By now the dilation has ended, so time scale is back to 1 and fixedDeltaTime is back to
		// 0.02.
		Host.Run(1f, 0.1f);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(0.02f, Time.fixedDeltaTime, 4);

		// Switched off mid-dilation, it restores time at once
		var pause = new GameObject("Pause").AddComponent<at_TimeDilator>();
		pause.timeDilation = 0.5f;
		pause.timeDilationDuration = 5f;
		Host.Run(0.2f, 0.1f);
		Assert.Equal(0.5f, Time.timeScale);
		pause.gameObject.SetActive(false);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(0.02f, Time.fixedDeltaTime, 4);
	}

	[Fact]
	public void AVolumeThrusterPushesRigidbodiesAndCharacterControllersInside()
	{
		GameObject fan = null, crate = null, player = null, vent = null, ball = null;
		Play.Scene(() =>
		{
			fan = Play.Volume("Fan");
			var thruster = fan.AddComponent<at_VolumeThruster>();
			// The thrust vector has length 2, yet the asserts expect a Z velocity of 10, equal to
			// thrustMagnitude.
			thruster.thrustVector = new Vector3(0f, 0f, 2f);
			thruster.thrustMagnitude = 10f;
			crate = new GameObject("Crate");
			crate.AddComponent<Collider>();
			crate.AddComponent<Rigidbody>();
			player = new GameObject("Player");
			player.AddComponent<CharacterController>();
			// A turned vent with no thrust vector pushes straight out from its centre
			vent = At("Vent", new Vector3(0f, 0f, -10f));
			vent.AddComponent<CapsuleCollider>().isTrigger = true;
			vent.transform.eulerAngles = new Vector3(0f, 90f, 0f);
			var radial = vent.AddComponent<at_VolumeThruster>();
			radial.thrustVector = Vector3.zero;
			radial.thrustMagnitude = 10f;
			// Yawed 90 degrees and with a zero thrust vector, the vent pushes along the line from
			// its centre at z = -10 to the ball at z = -5. That is +Z, so the expected velocity
			// matches the fan's.
			radial.useLocalSpace = true;
			ball = At("Ball", new Vector3(0f, 0f, -5f));
			ball.AddComponent<Collider>();
			ball.AddComponent<Rigidbody>();
		});
		Host.Frame(0.02f);
		// Trigger stays are sent by hand. Until the next frame the crate's velocity is still zero.
		Host.SendTrigger(fan, "OnTriggerStay", crate.GetComponent<Collider>());
		Host.SendTrigger(fan, "OnTriggerStay", player.GetComponent<Collider>());
		Host.SendTrigger(vent, "OnTriggerStay", ball.GetComponent<Collider>());
		Assert.Equal(Vector3.zero, crate.GetComponent<Rigidbody>().velocity);
		Host.Frame(0.02f);
		Near(new Vector3(0f, -9.81f, 10f), crate.GetComponent<Rigidbody>().velocity);
		// The character controller is moved rather than given a velocity: 10 units per second over
		// a 0.02 s frame is 0.2 along Z.
		Near(new Vector3(0f, 0f, 0.2f), player.transform.position);
		Near(new Vector3(0f, -9.81f, 10f), ball.GetComponent<Rigidbody>().velocity);
	}

	[Fact]
	public void MotionToolsMissingTheirTargetOrObjectReportItAndDisableThemselves()
	{
		MonoBehaviour[] tools = null;
		Play.Scene(() =>
		{
			var go = new GameObject("Tools");
			var spawn = go.AddComponent<at_SpawnTrigger>();
			// The spawn trigger gets a plain scene object as its prefab, and the test expects it
			// to fail along with the others.
			spawn.spawnPrefab = new GameObject("Unregistered");
			tools = new MonoBehaviour[]
			{
				go.AddComponent<at_AimLock>(), go.AddComponent<at_MoverSingle>(), go.AddComponent<at_TeleportTrigger>(),
				go.AddComponent<at_ParentTrigger>(), go.AddComponent<at_ObjectTether>(), go.AddComponent<at_LookAtTrigger>(), spawn,
			};
		});
		Host.Frame(0.1f);
		// Every tool must have switched itself off after the first frame.
		Assert.All(tools, t => Assert.False(t.enabled));
		// There are seven tools but eight error lines ending in "Aborting.", so one of the tools
		// reports two problems.
		Assert.Equal(8, Host.Log.Count(l => l.StartsWith("Error:") && l.EndsWith("Aborting.")));
	}
}
