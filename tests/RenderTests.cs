/*
 * Runs the camera and rendering components through short scenes and checks active cameras, field
 * of view, render settings, light intensity, material colours, tiling and offsets, textures,
 * sprites and particle playback. Each test builds its scene in a Play.Scene callback, keeps
 * references in captured locals, moves time forward with Host.Frame or Host.Run and then asserts
 * on state. Helpers make tagged cameras, Standard-shader materials of a given colour, and mesh
 * renderers that hold given shared materials. The skybox test also finds the solution folder on
 * disk and checks that the blend shader declares the name and properties the component uses.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class RenderTests
{
	/// <summary>
	/// Cameras tagged MainCamera are the ones these tests expect the camera tools to act on and
	/// return to.
	/// </summary>
	static Camera NewCamera(string name, string tag = "Untagged")
	{
		var cam = new GameObject(name).AddComponent<Camera>();
		cam.gameObject.tag = tag;
		return cam;
	}

	static Material Lit(Color color) { return new Material(Shader.Find("Standard")) { color = color }; }

	static MeshRenderer Mesh(string name, params Material[] materials)
	{
		var mesh = new GameObject(name).AddComponent<MeshRenderer>();
		// Assigning sharedMaterials keeps the given instances, so tests can compare them by
		// reference. Reading renderer.materials gives per-renderer copies instead.
		mesh.sharedMaterials = materials;
		return mesh;
	}

	[Fact]
	public void ACameraManagerCutsThroughItsShotsBackToTheMainCameraAndARequestForMinusOneCutsBack()
	{
		Camera main = null, wide = null, close = null;
		at_CameraManager cine = null;
		GameObject done = null;
		Play.Scene(() =>
		{
			main = NewCamera("Main Camera", "MainCamera");
			wide = NewCamera("Wide");
			close = NewCamera("Close");
			done = Play.Inactive("Done");
			cine = new GameObject("Cinematic").AddComponent<at_CameraManager>();
			// There are two 1-second shots: Wide from the start, then Close after about 1 s, then
			// back to the main camera after about 2 s, when done is activated.
			cine.cineCuts = new[] { new at_CameraManager.CineCutCam { cutToCam = wide, cutDuration = 1f }, new at_CameraManager.CineCutCam { cutToCam = close, cutDuration = 1f } };
			cine.activateOnComplete = done;
		});
		// One frame in, the main camera is off and Wide is on.
		Host.Frame(0.1f);
		Assert.False(main.gameObject.activeSelf);
		Assert.True(wide.gameObject.activeSelf);
		Host.Run(1.1f, 0.1f);
		Assert.False(wide.gameObject.activeSelf);
		Assert.True(close.gameObject.activeSelf);
		Host.Run(1f, 0.1f);
		Assert.True(main.gameObject.activeSelf);
		Assert.False(close.gameObject.activeSelf);
		Assert.True(done.activeSelf);

		Host.Run(0.5f, 0.1f);
		// RequestCineCut(1) switches to the second shot, Close, at once, without waiting for a
		// frame.
		cine.RequestCineCut(1);
		Assert.True(close.gameObject.activeSelf);
		Assert.False(main.gameObject.activeSelf);
		// Half a second later Close is still on, because its 1 s duration has not run out.
		Host.Run(0.5f, 0.1f);
		Assert.True(close.gameObject.activeSelf);
		// Passing -1 brings the main camera back immediately and turns Close off.
		cine.RequestCineCut(-1);
		Assert.True(main.gameObject.activeSelf);
		Assert.False(close.gameObject.activeSelf);
	}

	[Fact]
	public void ACameraShakerMovesTheCameraForItsDurationAndReturnsIt()
	{
		Camera cam = null;
		Play.Scene(() =>
		{
			cam = NewCamera("Main Camera", "MainCamera");
			cam.transform.position = new Vector3(1f, 2f, 3f);
			var shaker = new GameObject("Quake").AddComponent<at_CameraShaker>();
			shaker.shakeCamPos = new Vector3(1f, 1f, 1f);
			shaker.shakeFrequency = 5f;
			// Delay and duration keep their defaults. The checks expect the camera to have moved
			// by 0.6 s and to be exactly back at (1,2,3) by 1.3 s, because of returnOnComplete.
			shaker.returnOnComplete = true;
		});
		Host.Run(0.6f, 0.1f);
		Assert.NotEqual(new Vector3(1f, 2f, 3f), cam.transform.position);
		Host.Run(0.7f, 0.1f);
		Assert.Equal(new Vector3(1f, 2f, 3f), cam.transform.position);

		// A full attack starts the shake at its strongest, above its strength halfway through
		Play.Scene(() =>
		{
			cam = NewCamera("Main Camera", "MainCamera");
			var shaker = new GameObject("Blast").AddComponent<at_CameraShaker>();
			shaker.shakeDelay = 0f;
			shaker.shakeDuration = 2f;
			shaker.shakeAttack = 1f;
			shaker.shakeCamPos = new Vector3(1f, 0f, 0f);
			// Zeroing all three variances removes random spread and keeps the offset on X only, so
			// the X samples at 0.2 s and 1.0 s can be compared directly.
			shaker.posVariance = shaker.rotVariance = shaker.frequencyVariance = 0f;
		});
		Host.Run(0.2f, 0.1f);
		float early = Mathf.Abs(cam.transform.position.x);
		Host.Run(0.8f, 0.1f);
		Assert.True(early > Mathf.Abs(cam.transform.position.x));
	}

	[Fact]
	public void ACameraZoomerZoomsTheFieldOfViewToItsTarget()
	{
		Camera cam = null;
		Play.Scene(() =>
		{
			cam = NewCamera("Main Camera", "MainCamera");
			var zoom = new GameObject("Zoom").AddComponent<at_CameraZoomer>();
			zoom.targetFieldOfView = 30f;
			zoom.zoomDuration = 1f;
		});
		// Midway through the 1 s zoom, the field of view lies strictly between the default 60 and
		// the target 30. Past 1 s it equals 30 exactly.
		Host.Run(0.6f, 0.1f);
		Assert.InRange(cam.fieldOfView, 31f, 59f);
		Host.Run(0.6f, 0.1f);
		Assert.Equal(30f, cam.fieldOfView);
	}

	[Fact]
	public void ARenderTriggerBlendsSkyboxAmbientLightAndFogThroughTheBlendShader()
	{
		var dayFront = new Texture2D(8, 8);
		var nightFront = new Texture2D(8, 8);
		var day = new Material(Shader.Find("Skybox/6 Sided"));
		var night = new Material(Shader.Find("Skybox/6 Sided"));
		// Each skybox gets its own front texture, so the blend material's start and end slots can
		// be checked by reference.
		day.SetTexture("_FrontTex", dayFront);
		night.SetTexture("_FrontTex", nightFront);
		at_RenderTrigger dusk = null;
		Play.Scene(() =>
		{
			RenderSettings.skybox = day;
			RenderSettings.ambientLight = Color.white;
			RenderSettings.fog = false;
			RenderSettings.fogEndDistance = 100f;
			dusk = new GameObject("Dusk").AddComponent<at_RenderTrigger>();
			dusk.changeSkybox = true;
			dusk.skyboxMaterial = night;
			dusk.changeAmbientLight = true;
			dusk.ambientLightColor = Color.black;
			dusk.changeFog = true;
			dusk.fog.fogFarLinear = 50f;
			dusk.changeDuration = 1f;
		});
		// At 0.6 s into the 1 s change, the skybox is a temporary material on the at_BlendSkybox
		// shader. Its _TexSF holds the day front texture, its _TexEF holds the night one, and
		// _Blend lies between 0.1 and 0.9.
		Host.Run(0.6f, 0.1f);
		var blend = RenderSettings.skybox;
		Assert.Equal("Utility/Shader/at_BlendSkybox", blend.shader.name);
		Assert.Same(dayFront, blend.GetTexture("_TexSF"));
		Assert.Same(nightFront, blend.GetTexture("_TexEF"));
		Assert.InRange(blend.GetFloat("_Blend"), 0.1f, 0.9f);
		// Ambient light is fading from white to black, so the red channel is expected mid-way.
		Assert.InRange(RenderSettings.ambientLight.r, 0.1f, 0.9f);
		// Fog, which was off, is switched on and set to linear while the change is running.
		Assert.True(RenderSettings.fog);
		Assert.Equal(FogMode.Linear, RenderSettings.fogMode);
		// At 1.2 s the night material itself replaces the blend material, ambient light is black,
		// and fogEndDistance has reached fogFarLinear of 50.
		Host.Run(0.6f, 0.1f);
		Assert.Same(night, RenderSettings.skybox);
		Assert.Equal(Color.black, RenderSettings.ambientLight);
		Assert.Equal(50f, RenderSettings.fogEndDistance);

		// A change with no duration still sets the fog mode
		Play.Scene(() =>
		{
			// Starting from Exponential makes the switch to Linear visible in the assert.
			RenderSettings.fogMode = FogMode.Exponential;
			new GameObject("Snap").AddComponent<at_RenderTrigger>().changeFog = true;
		});
		Host.Run(0.2f, 0.1f);
		Assert.Equal(FogMode.Linear, RenderSettings.fogMode);

		// The loop climbs from the output folder through its parents and needs Components.slnx in
		// one of them, because Path.GetDirectoryName returns null at the root.
		string dir = System.AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(dir, "Components.slnx"))) dir = Path.GetDirectoryName(dir);
		string shader = File.ReadAllText(Path.Combine(dir, "src", "at_BlendSkybox.shader"));
		Assert.Contains("Shader \"Utility/Shader/at_BlendSkybox\"", shader);
		// There are 13 names: _Blend plus six S-prefixed and six E-prefixed textures. The F pair
		// matches the start and end front textures checked above, and each must appear followed by
		// " (" as a property declaration.
		foreach (string property in "_Blend _TexSF _TexSB _TexSL _TexSR _TexSU _TexSD _TexEF _TexEB _TexEL _TexER _TexEU _TexED".Split(' '))
			Assert.Contains(property + " (", shader);
	}

	[Fact]
	public void ALightFaderEndsEachFadeOnItsTargetBeforeTheNext()
	{
		Light lamp = null;
		Play.Scene(() =>
		{
			lamp = new GameObject("Lamp").AddComponent<Light>();
			var fader = new GameObject("Fader").AddComponent<at_LightFader>();
			fader.fadeEvents = new[]
			{
				new at_LightFader.FadeGroup { lightObjects = new[] { lamp.gameObject }, targetIntensity = 0.5f, fadeDuration = 1f },
				new at_LightFader.FadeGroup { lightObjects = new[] { lamp.gameObject }, targetIntensity = 0f, fadeDuration = 1f, fadeDelay = 1f },
			};
		});
		// Frames are 0.15 s here. At 0.6 s the first 1 s fade is underway, so intensity is
		// strictly between the Light's starting value of 1 and 0.5.
		Host.Run(0.6f, 0.15f);
		Assert.InRange(lamp.intensity, 0.51f, 0.99f);
		// At 1.5 s the first fade has ended on exactly 0.5, and the second, with its 1 s delay,
		// has not changed it yet.
		Host.Run(0.9f, 0.15f);
		Assert.Equal(0.5f, lamp.intensity);
		// By 3.9 s the second fade has finished, leaving the light at 0.
		Host.Run(2.4f, 0.15f);
		Assert.Equal(0f, lamp.intensity);
	}

	[Fact]
	public void AMaterialFaderFadesTheSlotsColourThroughItsTargets()
	{
		MeshRenderer crate = null;
		Play.Scene(() =>
		{
			crate = Mesh("Crate", Lit(Color.white), Lit(Color.white));
			var fader = crate.gameObject.AddComponent<at_MaterialFader>();
			fader.resetOnComplete = true;
			// There are three targets in order: slot 1 to red over 1 s, then slot 1's alpha to
			// clear over 1 s, then, after a 0.5 s delay, slot 0's green to 0.5, since materialSlot
			// defaults to 0.
			fader.fadeTargets = new[]
			{
				new at_MaterialFader.FadeDetail { materialSlot = 1, fadeColor = Color.red, fadeDuration = 1f },
				new at_MaterialFader.FadeDetail { materialSlot = 1, fadeChannel = at_MaterialFader.FadeChannel.Alpha, fadeColor = Color.clear, fadeDuration = 1f },
				new at_MaterialFader.FadeDetail { fadeChannel = at_MaterialFader.FadeChannel.GreenOnly, fadeColor = new Color(0f, 0.5f, 0f), fadeDelay = 0.5f, fadeDuration = 1f },
			};
		});
		Host.Run(0.6f, 0.1f);
		// Fading from white to red lowers green, so at 0.6 s green is strictly between 0.1 and
		// 0.9.
		Assert.InRange(crate.materials[1].color.g, 0.1f, 0.9f);
		Host.Run(0.6f, 0.1f);
		Assert.Equal(0f, crate.materials[1].color.g);
		// At 2.4 s the alpha fade has ended, so slot 1 is red with zero alpha. Slot 0 is still
		// white because the third target starts at 2.5 s.
		Host.Run(1.2f, 0.1f);
		Assert.Equal(new Color(1f, 0f, 0f, 0f), crate.materials[1].color);
		Assert.Equal(Color.white, crate.materials[0].color);
		// A target on another slot starts from that slot's own colour
		Host.Run(0.6f, 0.1f);
		// At 3.0 s slot 0's green is 0.5 s into its 1 s fade from 1 toward 0.5.
		Assert.InRange(crate.materials[0].color.g, 0.6f, 0.95f);

		// Reactivated after completing, it replays from the first target on that target's slot
		Host.Run(1f, 0.1f);
		// The last target ends at about 3.5 s, and by 4.0 s the object is found inactive.
		Assert.False(crate.gameObject.activeSelf);
		crate.gameObject.SetActive(true);
		Host.Run(0.5f, 0.1f);
		// Slot 0 still holds the (1, 0.5, 1) left by the first run. Half a second into the
		// replayed first target, slot 1's alpha is expected to be mid-way between 0 and red's 1.
		Assert.Equal(new Color(1f, 0.5f, 1f), crate.materials[0].color);
		Assert.InRange(crate.materials[1].color.a, 0.1f, 0.9f);
	}

	[Fact]
	public void AMaterialTriggerSwapsAMaterialIntoItsSlot()
	{
		MeshRenderer door = null;
		var rust = Lit(Color.red);
		Play.Scene(() =>
		{
			door = Mesh("Door", Lit(Color.white), Lit(Color.white));
			new GameObject("Swap").AddComponent<at_MaterialTrigger>().materialSwaps = new[] { new at_MaterialTrigger.MaterialSwap { swapObject = door.gameObject, swapMaterial = rust, materialSlot = 1 } };
		});
		Host.Frame(0.1f);
		// Only slot 1 of the shared materials is replaced, and slot 0 keeps its original material.
		Assert.Same(rust, door.sharedMaterials[1]);
		Assert.NotSame(rust, door.sharedMaterials[0]);
	}

	[Fact]
	public void AMaterialWarperAnimatesTilingAndOffsetAlongItsCurves()
	{
		MeshRenderer water = null, still = null;
		Play.Scene(() =>
		{
			still = Mesh("Still", Lit(Color.white));
			// This warper has only a tiling X curve and no cycle lengths set.
			still.gameObject.AddComponent<at_MaterialWarper>().warpTileX = new AnimationCurve(new Keyframe(0f, 2f), new Keyframe(1f, 3f));
			water = Mesh("Water", Lit(Color.white));
			var warper = water.gameObject.AddComponent<at_MaterialWarper>();
			warper.warpTileX = warper.warpTileY = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 3f));
			// One second is half of the 2 s tiling cycle, where the symmetric 1-to-3 curve gives 2
			// on both axes. For the 4 s offset cycle, the check at 1 s expects an X offset of
			// 0.25.
			warper.warpTilingCycle = 2f;
			warper.warpOffsetX = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
			warper.warpOffsetY = new AnimationCurve(new Keyframe(0f, 0f));
			warper.warpOffsetCycle = 4f;
		});
		Host.Run(1f, 0.1f);
		Assert.Equal(new Vector2(2f, 2f), water.material.GetTextureScale("_MainTex"));
		Assert.Equal(0.25f, water.material.GetTextureOffset("_MainTex").x, 3);
		// With no cycle set the curves hold their start values
		Assert.Equal(new Vector2(2f, 0f), still.material.GetTextureScale("_MainTex"));
		Assert.Equal(new Vector2(0f, 0f), still.material.GetTextureOffset("_MainTex"));
	}

	[Fact]
	public void ATextureAnimatorFlipsThroughItsTexturesOnTheMaterial()
	{
		var frames = new Texture[] { new Texture2D(2, 2), new Texture2D(2, 2), new Texture2D(2, 2) };
		var screen = Lit(Color.white);
		GameObject done = null;
		Play.Scene(() =>
		{
			done = Play.Inactive("Done");
			var anim = new GameObject("Flip").AddComponent<at_TextureAnimator>();
			anim.animTextures = frames;
			anim.animMaterial = screen;
			anim.activateOnComplete = done;
		});
		// After one frame the material shows texture 0. By 0.4 s it shows texture 1, and by 1.2 s
		// it shows the last texture, with the completion object active.
		Host.Frame(0.1f);
		Assert.Same(frames[0], screen.mainTexture);
		Host.Run(0.3f, 0.1f);
		Assert.Same(frames[1], screen.mainTexture);
		Host.Run(0.8f, 0.1f);
		Assert.Same(frames[2], screen.mainTexture);
		Assert.True(done.activeSelf);
	}

	[Fact]
	public void ASpriteAnimatorLoopsThroughItsSprites()
	{
		var sprites = new[] { new Sprite(), new Sprite() };
		SpriteRenderer hero = null;
		Play.Scene(() =>
		{
			hero = new GameObject("Hero").AddComponent<SpriteRenderer>();
			var anim = hero.gameObject.AddComponent<at_SpriteAnimator>();
			anim.animSprites = sprites;
			anim.spriteRenderer = hero;
			anim.loop = true;
		});
		var seen = new System.Collections.Generic.List<Sprite>();
		for (int i = 0; i < 20; i++)
		{
			Host.Frame(0.1f);
			// Only changes are recorded, so seen keeps the order of distinct sprites shown over 20
			// frames of 0.1 s.
			if (seen.Count == 0 || seen.Last() != hero.sprite) seen.Add(hero.sprite);
		}
		Assert.Equal(new[] { sprites[1], sprites[0], sprites[1], sprites[0] }, seen.Take(4));
	}

	[Fact]
	public void AParticleTriggerLoopsTheSystemAfterItsDelayAndAnotherStopsIt()
	{
		ParticleSystem smoke = null;
		GameObject stop = null;
		Play.Scene(() =>
		{
			smoke = new GameObject("Smoke").AddComponent<ParticleSystem>();
			var loop = new GameObject("Loop").AddComponent<at_ParticleTrigger>();
			loop.particleSystemObject = smoke;
			loop.particleAction = at_ParticleTrigger.ParticleAction.Loop;
			loop.actionDelay = 0.5f;
			stop = Play.Inactive("Stop");
			stop.AddComponent<at_ParticleTrigger>().particleSystemObject = smoke;
			stop.GetComponent<at_ParticleTrigger>().particleAction = at_ParticleTrigger.ParticleAction.Stop;
		});
		// At 0.4 s, before the 0.5 s delay, the system is not playing. At 0.7 s it is playing with
		// main.loop on.
		Host.Run(0.4f, 0.1f);
		Assert.False(smoke.isPlaying);
		Host.Run(0.3f, 0.1f);
		Assert.True(smoke.isPlaying);
		Assert.True(smoke.main.loop);
		// Activating the Stop trigger's object stops the system within one frame.
		stop.SetActive(true);
		Host.Frame(0.1f);
		Assert.False(smoke.isPlaying);
	}

	[Fact]
	public void RenderToolsMissingTheirCameraLightRendererOrSlotReportItAndDisableThemselves()
	{
		at_CameraZoomer zoom = null;
		at_LightFader fader = null;
		at_MaterialWarper warper = null;
		at_MaterialTrigger swap = null;
		Play.Scene(() =>
		{
			zoom = new GameObject("Zoom").AddComponent<at_CameraZoomer>();
			fader = new GameObject("Fader").AddComponent<at_LightFader>();
			// There are four failure cases: the zoomer runs in a scene with no camera, the fader's
			// only light object is null, the warper has nothing set, and the swap names slot 1 on
			// a renderer holding one material.
			fader.fadeEvents = new[] { new at_LightFader.FadeGroup { lightObjects = new GameObject[] { null } } };
			warper = new GameObject("Warper").AddComponent<at_MaterialWarper>();
			swap = new GameObject("Swap").AddComponent<at_MaterialTrigger>();
			swap.materialSwaps = new[] { new at_MaterialTrigger.MaterialSwap { swapObject = Mesh("Door", Lit(Color.white)).gameObject, swapMaterial = Lit(Color.red), materialSlot = 1 } };
		});
		Host.Frame(0.1f);
		Assert.False(zoom.enabled);
		Assert.False(fader.enabled);
		Assert.False(warper.enabled);
		Assert.False(swap.enabled);
		// One error line ending in "Aborting." is expected per tool, four in all.
		Assert.Equal(4, Host.Log.Count(l => l.StartsWith("Error:") && l.EndsWith("Aborting.")));
	}
}
