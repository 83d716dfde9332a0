/*
 * Fades one material's colour through a list of targets, one after another. Start finds the
 * renderer on the fade object, preferring a MeshRenderer over a SkinnedMeshRenderer. It picks the
 * first target's material and records its current colour. Update reads the time since enable,
 * waits for each target's delay, then interpolates from the recorded colour toward the target
 * colour over the target's duration and writes the result to _Color. On completion the next
 * target's material is fetched again and its colour becomes the new start. Past the last target,
 * the optional object is activated and either the game object is deactivated or this component is
 * disabled.
 */
using System;
using UnityEngine;

[AddComponentMenu("Adventure Toolkit/Action/Material Fader")]
public class at_MaterialFader : MonoBehaviour
{
	[Serializable]
	public class FadeDetail
	{
		[Tooltip("Optional name of this material fade. This will overwrite the generic 'Element' default label.")]
		public string targetLabel;
		[Tooltip("The material slot to fade.")]
		public int materialSlot;
		[Tooltip("The channels of color to fade.")]
		public FadeChannel fadeChannel;
		[Tooltip("The color to fade to.")]
		public Color fadeColor;
		[Tooltip("Time in seconds from activation of this tool until the fade begins.")]
		public float fadeDelay;
		[Tooltip("The duration of the fade in seconds.")]
		public float fadeDuration;
		[Tooltip("Optional rate of fade over time. If not defined, will interpolate linearly.")]
		public AnimationCurve fadeInterpolation;
	}
	public enum FadeChannel {All, Alpha, Colors, RedOnly, GreenOnly, BlueOnly}

	[Tooltip("The object whose Mesh Renderer or Skinned Mesh Renderer will fade. If none is specified, this game object will be used as the Fade Object.")]
	public GameObject fadeObject;
	[Tooltip("A list of material targets to fade between in sequence.")]
	public FadeDetail[] fadeTargets;
	[Tooltip("Optional object to activate upon completion of all Fade Targets.")]
	public GameObject activateOnComplete;
	[Tooltip("If true, will deactivate this game object upon completion of all Fade Targets. If false, this component will be disabled instead.")]
	public bool resetOnComplete;

	// --------------------

	private float birthTime;
	/// <summary>
	/// True only when no MeshRenderer was found and a SkinnedMeshRenderer was used; Update relies
	/// on it to query the same renderer type when moving to the next target.
	/// </summary>
	private bool isSkinned;
	/// <summary>
	/// Material array read from the renderer; the slot range checks in OnEnable and Update run
	/// against it.
	/// </summary>
	private Material[] mats;
	/// <summary>
	/// The single material being faded for the current target. It stays null until Start resolves
	/// it, which is how OnEnable tells the first enable from a replay.
	/// </summary>
	private Material mat;
	/// <summary>
	/// Index into fadeTargets; once it reaches fadeTargets.Length, the next Update runs the
	/// completion step.
	/// </summary>
	private int currentTarget;
	/// <summary>
	/// Colour the current target fades from, captured when that target becomes current.
	/// </summary>
	private Color oldColor;
	/// <summary>
	/// Seconds after birthTime at which the current target's fade begins.
	/// </summary>
	private float nextTargetTime;
	private bool logging;

	// --------------------

	void Awake()
	{
		logging = Debug.isDebugBuild;
	}

	void OnEnable()
	{
		// Rewinding both the index and the clock makes a re-enable replay the sequence from the
		// first target at time zero.
		currentTarget = 0;
		ResetBirthTime();

		// With more than one target, the first target's start is set back to its delay on the
		// freshly reset clock.
		if (fadeTargets.Length > 1)
			nextTargetTime = fadeTargets[currentTarget].fadeDelay;

		// On the first enable mat is still null; Start captures the starting colour instead. A
		// replay starts again on the first target's slot.
		if (mat != null)
		{
			// An out-of-range slot falls back to element 0 here. For example, slot 3 on a renderer
			// with two materials fades mats[0].
			mat = mats[fadeTargets[currentTarget].materialSlot < mats.Length ? fadeTargets[currentTarget].materialSlot : 0];
			oldColor = mat.color;
		}
	}

	/// <summary>
	/// Unity runs Start after the first OnEnable, so this is where the material is resolved and the
	/// starting colour recorded.
	/// </summary>
	void Start()
	{
		if (fadeObject == null)
			fadeObject = gameObject;
		MeshRenderer mr = fadeObject.GetComponent<MeshRenderer>();
		SkinnedMeshRenderer smr = fadeObject.GetComponent<SkinnedMeshRenderer>();

		if (mr == null)
		{
			if (smr == null)
			{
				if (logging)
					Debug.LogError("--- MaterialFader [Start] : " + gameObject.name + " Fade Object " + fadeObject.name + " has no Mesh or Skinned Mesh Renderer component attached. Aborting.");
				enabled = false;
				return;
			}
			else
			{
				mats = smr.materials;
				isSkinned = true;
			}
		}
		else
			mats = mr.materials;

		// With an empty fadeTargets nothing is resolved; Update then finds index 0 not below
		// length 0 and completes at once.
		if (mats != null && fadeTargets.Length > 0)
		{
			// An out-of-range slot uses the renderer's first material through the single-material
			// property.
			if (fadeTargets[currentTarget].materialSlot >= mats.Length)
			{
				if (logging)
					Debug.LogWarning("--- MaterialFader [Start] : " + gameObject.name + " Fade Target " + fadeTargets[currentTarget].targetLabel + " Material Slot " + fadeTargets[currentTarget].materialSlot + " is out of range. Using base material.");

				if (isSkinned)
					mat = smr.material;
				else
					mat = mr.material;
			}
			else
			{
				if (isSkinned)
					mat = smr.materials[fadeTargets[currentTarget].materialSlot];
				else
					mat = mr.materials[fadeTargets[currentTarget].materialSlot];
			}

			if (mat == null)
			{
				if (logging)
					Debug.LogError("--- MaterialFader [Start] : " + gameObject.name + " Fade Object " + fadeObject + " Mesh or Skinned Mesh Renderer material is missing. Aborting.");
				enabled = false;
			}
			else
			{
				ResetBirthTime();
				// birthTime was just reset, so this equals the delay. A delay of 2 starts the fade
				// two seconds after Start.
				nextTargetTime = fadeTargets[currentTarget].fadeDelay + Time.timeSinceLevelLoad - birthTime;
				oldColor = mat.color;
			}
		}
	}

	private void ResetBirthTime()
	{
		birthTime = Time.timeSinceLevelLoad;
	}

	/// <summary>
	/// Returns seconds since birthTime. If the level clock has dropped below birthTime, the clock
	/// is re-anchored and 0 is returned, so elapsed time never goes negative.
	/// </summary>
	private float Now()
	{
		float workingTime = Time.timeSinceLevelLoad - birthTime;

		if (workingTime < 0)
		{
			ResetBirthTime();
			workingTime = 0;
		}

		return workingTime;
	}

	void Update()
	{
		float workingTime = Now();
		float timeScalar;
		Color workingColor;
		Color newColor;

		// TARGETED FADES BEGIN
		if (currentTarget < 0 || currentTarget >= fadeTargets.Length)
		{
			// Runs once the index has passed the last target.
			if (activateOnComplete != null)
				activateOnComplete.SetActive(true);

			if (resetOnComplete)
				gameObject.SetActive(false);
			else
				enabled = false;
		}
		else
		{
			if (nextTargetTime <= workingTime)
			{
				// Fraction of the fade done. With a start of 2 and a duration of 4, time 3 gives
				// 0.25.
				timeScalar = (workingTime - nextTargetTime) / fadeTargets[currentTarget].fadeDuration;

				// A curve is used only when it has keys. It remaps the linear fraction, for
				// example to ease in or out.
				if (fadeTargets[currentTarget].fadeInterpolation != null && fadeTargets[currentTarget].fadeInterpolation.keys.Length > 0)
					timeScalar = fadeTargets[currentTarget].fadeInterpolation.Evaluate(timeScalar);

				workingColor = new Color();

				if (mat == null)
				{
					if (logging)
						Debug.LogError("--- MaterialFader [Update] : " + gameObject.name + " Fade Object " + fadeObject + " Mesh or Skinned Mesh Renderer material is missing. Aborting.");

					enabled = false;
				}
				else
				{
					// Get target color code
					if (!mat.HasProperty("_Color"))
					{
						if (logging)
							Debug.LogError("--- MaterialFader [Update] : " + gameObject.name + " Fade Object " + fadeObject + " Mesh or Skinned Mesh Renderer material has no _Color property. Ensure the material available is valid at the time this tool is activated. Aborting.");

						enabled = false;
					}
					else
					{
						// Starting from the material's present colour lets the single-channel
						// cases leave every other channel as it is.
						workingColor = mat.color;
						newColor = fadeTargets[currentTarget].fadeColor;

						// If we've gone over the fade duration, just set the fade complete.
						if (workingTime >= (nextTargetTime + fadeTargets[currentTarget].fadeDuration))
							timeScalar = 1f;

						// All lerps every component, including alpha. Each other case moves only
						// its named components.
						switch (fadeTargets[currentTarget].fadeChannel)
						{
							case FadeChannel.All:
								workingColor = Color.Lerp(oldColor, newColor, timeScalar);
								break;

							case FadeChannel.Alpha:
								// Both branches work out to old + t × (new − old). Alpha 1 toward
								// 0 at t 0.25 gives 0.75.
								if (oldColor.a < newColor.a)
									workingColor.a = oldColor.a + (timeScalar * (newColor.a - oldColor.a));
								else
									workingColor.a = oldColor.a - (timeScalar * (oldColor.a - newColor.a));
								break;

							case FadeChannel.Colors:
								if (oldColor.r < newColor.r)
									workingColor.r = oldColor.r + (timeScalar * (newColor.r - oldColor.r));
								else
									workingColor.r = oldColor.r - (timeScalar * (oldColor.r - newColor.r));

								if (oldColor.g < newColor.g)
									workingColor.g = oldColor.g + (timeScalar * (newColor.g - oldColor.g));
								else
									workingColor.g = oldColor.g - (timeScalar * (oldColor.g - newColor.g));

								if (oldColor.b < newColor.b)
									workingColor.b = oldColor.b + (timeScalar * (newColor.b - oldColor.b));
								else
									workingColor.b = oldColor.b - (timeScalar * (oldColor.b - newColor.b));
								break;

							case FadeChannel.RedOnly:
								if (oldColor.r < newColor.r)
									workingColor.r = oldColor.r + (timeScalar * (newColor.r - oldColor.r));
								else
									workingColor.r = oldColor.r - (timeScalar * (oldColor.r - newColor.r));
								break;

							case FadeChannel.GreenOnly:
								if (oldColor.g < newColor.g)
									workingColor.g = oldColor.g + (timeScalar * (newColor.g - oldColor.g));
								else
									workingColor.g = oldColor.g - (timeScalar * (oldColor.g - newColor.g));
								break;

							case FadeChannel.BlueOnly:
								if (oldColor.b < newColor.b)
									workingColor.b = oldColor.b + (timeScalar * (newColor.b - oldColor.b));
								else
									workingColor.b = oldColor.b - (timeScalar * (oldColor.b - newColor.b));
								break;

							// Unlisted channel values fade alpha, the same as Alpha.
							default:
								if (oldColor.a < newColor.a)
									workingColor.a = oldColor.a + (timeScalar * (newColor.a - oldColor.a));
								else
									workingColor.a = oldColor.a - (timeScalar * (oldColor.a - newColor.a));
								break;
						}

						// Written every frame while the target runs. Only the clamp to exactly 1
						// after the duration ends a target, because the test below compares for
						// equality.
						mat.SetColor("_Color", workingColor);

						// Complete / advance to next target
						if (timeScalar == 1f)
						{
							timeScalar = 0;
							// Stores the full colour actually written, including channels this
							// target left untouched, back into the target. A later replay fades
							// toward that stored value.
							fadeTargets[currentTarget].fadeColor = workingColor;
							// Moving past the end leaves completion to the next Update.
							currentTarget++;

							if (currentTarget < fadeTargets.Length)
							{
								// The next delay counts from the frame that finished. Finishing at
								// 6 with a delay of 1 starts the next target at 7.
								nextTargetTime = fadeTargets[currentTarget].fadeDelay + workingTime;

								if (isSkinned)
									mats = fadeObject.GetComponent<SkinnedMeshRenderer>().materials;
								else
									mats = fadeObject.GetComponent<MeshRenderer>().materials;

								// As in Start, an out-of-range slot uses the renderer's first
								// material.
								if (fadeTargets[currentTarget].materialSlot >= mats.Length)
								{
									if (logging)
										Debug.LogWarning("--- MaterialFader [Update] : " + gameObject.name + " Fade Object " + fadeObject + " Fade Target " + fadeTargets[currentTarget].targetLabel + " Material Slot " + fadeTargets[currentTarget].materialSlot + " is out of range. Using base material.");

									if (isSkinned)
										mat = fadeObject.GetComponent<SkinnedMeshRenderer>().material;
									else
										mat = fadeObject.GetComponent<MeshRenderer>().material;
								}
								else
								{
									if (isSkinned)
										mat = fadeObject.GetComponent<SkinnedMeshRenderer>().materials[fadeTargets[currentTarget].materialSlot];
									else
										mat = fadeObject.GetComponent<MeshRenderer>().materials[fadeTargets[currentTarget].materialSlot];
								}

								// Each target starts from its own slot's colour; on the same slot
								// that is the colour just reached, so the targets chain with no jump.
								oldColor = mat.color;
							}
						}
					}
				}
			}
		}
	}
}
