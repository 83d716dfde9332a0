/*
 * Fades the volume of one Audio Source, or of every Audio Source under an object, from a starting
 * volume to a target volume after a delay. OnEnable captures the sources and Start validates the
 * settings, clamps them and records the starting volume from a single source. Update measures time
 * from the last reset of birthTime, turns it into fade progress and passes the resulting volume to
 * DoFade, which writes it to every captured source. When the fade is over, it either deactivates
 * the object, so the next activation refades from the current volume, or disables itself for good.
 */
using UnityEngine;

[AddComponentMenu("Adventure Toolkit/Audio/Audio Fader")]
public class at_AudioFader : MonoBehaviour 
{
	[Tooltip("The object whose Audio Source volume values will be faded. The volume will fade from a single volume value, the first one found. Typically, audio objects should therefore be grouped if they are intended to share the same volume value when this Fade Event begins.")]
	public GameObject audioObject;

	[Tooltip("If true, will fade all found Audio Sources on children of the Audio Object. If false, will simply adjust Audio Sources on the Audio Object.")]
	public bool fadeAllChildren;

	[Tooltip("The volume value to fade to. This must be a value between zero and one.")]
	public float targetVolume;

	[Tooltip("Time in seconds from activation of this tool until the fade event occurs.")]
	public float fadeDelay;

	[Tooltip("The duration of the fade in seconds.")]
	public float fadeDuration;

	[Tooltip("Optional rate of fade over time. If not defined, will interpolate linearly.")]
	public AnimationCurve fadeInterpolation;

	[Tooltip("If true, will deactivate this game object upon completion of the fade event and repeat the event upon re-activation. If false, will disable this component instead.")]
	public bool resetOnComplete;

	/// <summary>
	/// Level time at which the delay starts counting; reset by Start, by OnEnable on reactivation,
	/// and by Now after a scene change.
	/// </summary>
	float birthTime;
	/// <summary>
	/// Captured once, on the first OnEnable, and reused by every later fade.
	/// </summary>
	AudioSource[] savedAudios;
	/// <summary>
	/// -1 marks that no starting volume has been recorded yet. OnEnable uses this to tell the first
	/// activation from a reactivation.
	/// </summary>
	float savedVolume = -1f;

	bool logging = false;

	//Set the initial logging value.
	void Awake()
	{
		// Errors and warnings are only logged in development builds.
		if (Debug.isDebugBuild)
			logging = true;
	}

	//Store the initial fade volume value if necessary.
	void OnEnable()
	{
		// On the first activation OnEnable runs before Start, so savedVolume is still -1 and only
		// the sources are captured. On a reactivation after a completed fade, the new starting
		// volume is read from the first source, which by then holds targetVolume.
		if (resetOnComplete && savedVolume != -1f)
		{
			//Reset the Fade Event On Complete.
			if (savedAudios.Length > 0)
				savedVolume = savedAudios[0].volume;
			else
			{
				//No saved Audio Sources .
				if (audioObject == null)
					return;

				//Reset the fade volume begin value.
				if (!fadeAllChildren)
					savedVolume = audioObject.GetComponent<AudioSource>().volume;
				else
				{
					AudioSource[] newAudios = audioObject.GetComponentsInChildren<AudioSource>();
					if (newAudios.Length > 0)
						savedVolume = newAudios[0].volume;
				}
			}

			//Reset the fade delay.
			ResetBirthTime();
		}
		else
		{
			if (savedVolume == -1f)
			{
				//Store the Audio Source(s).
				if (audioObject == null)
					return;

				// Without Fade All Children, only the sources on the Audio Object itself are
				// captured.
				if (!fadeAllChildren)
					savedAudios = audioObject.GetComponents<AudioSource>();
				else
					savedAudios = audioObject.GetComponentsInChildren<AudioSource>();
			}
		}
	}

	//Configure initial variables.
	void Start()
	{
		AudioSource thisAudio = null;

		if (audioObject == null)
		{
			if (logging)
				Debug.LogError("--- AudioFader [Start] : " + gameObject.name + " Audio Object is missing. Aborting.");

			enabled = false;
		}
		else
		{
			// A missing source on the Audio Object itself is tolerated when Fade All Children is
			// set.
			thisAudio = audioObject.GetComponent<AudioSource>();
			if (thisAudio == null && !fadeAllChildren)
			{
				if (logging)
					Debug.LogError("--- AudioFader [Start] : " + gameObject.name + " Audio Object has no Audio Source attached. Aborting.");

				enabled = false;
			}
			else
			{
				if (fadeAllChildren)
				{
					if (audioObject.GetComponentsInChildren<AudioSource>() == null)
					{
						if (logging)
							Debug.LogError("--- AudioFader [Start] : " + gameObject.name + " is set to Fade All Children, but no Audio Source components were found on child objects. Aborting.");

						enabled = false;
					}
					else
					{
						bool foundValidChildren = false;
						// An Audio Object with no child objects is rejected here, even if it
						// carries a source of its own.
						if (audioObject.transform.childCount == 0)
						{
							if (logging)
								Debug.LogError("--- AudioFader [Start] : " + gameObject.name + " is set to Fade All Children but has no child objects. Aborting.");
							
							enabled = false;
						}
						else
						{
							// The Audio Object's own source is included in this search. At least
							// one source with a clip is required. Sources without a clip are still
							// faded, because savedAudios keeps them.
							AudioSource[] testAudios = audioObject.GetComponentsInChildren<AudioSource>();
							foreach(AudioSource kid in testAudios)
							{
								if (kid.clip == null)
								{
									if (logging)
										Debug.LogWarning("--- AudioFader [Start] : " + gameObject.name + " child audio object " + kid.gameObject.name + " is missing an Audio Clip. Will ignore.");
								}
								else
									foundValidChildren = true;
							}
						}

						if (!foundValidChildren)
						{
							if (logging)
								Debug.LogError("--- AudioFader [Start] : " + gameObject.name + " no valid child audio objects found. Make sure all have Audio Sources with Audio Clips configured. Aborting.");
							enabled = false;
						}
					}
				}
			}

			//Sanity checks;
			if (targetVolume < 0f || targetVolume > 1f)
			{
				if (logging)
					Debug.LogWarning("--- AudioFader [Start] : " + gameObject.name + " Target Volume is invalid. It must be a value between zero and one. Will use a clamped value.");
				targetVolume = Mathf.Clamp(targetVolume, 0, 1);
			}

			if (fadeDelay < 0)
			{
				if (logging)
					Debug.LogWarning("--- AudioFader [Start] : " + gameObject.name + " Fade Delay is less than zero. Will use a value of zero.");
				fadeDelay = 0f;
			}

			// With a duration of zero, Update skips the interpolation branch and sets targetVolume
			// as soon as the delay has passed.
			if (fadeDuration <= 0)
			{
				if (logging)
					Debug.LogWarning("--- AudioFader [Start] : " + gameObject.name + " Fade Duration is less than or equal to zero. Will use a value of zero.");
				fadeDuration = 0f;
			}

			//Store the initial volume value.
			if (enabled)
			{
				// The source on the Audio Object itself takes precedence as the starting volume.
				// Otherwise the first source found among the children is used.
				if (thisAudio != null)
					savedVolume = thisAudio.volume;	

				else
				{
					AudioSource[] testAudios = audioObject.GetComponentsInChildren<AudioSource>();
					if (testAudios.Length > 0)
						savedVolume = testAudios[0].volume;
				}
			}

			//Initialize the birth time.
			ResetBirthTime();
		}
	}

	//Reset the Birth Time.
	void ResetBirthTime()
	{
		birthTime = Time.timeSinceLevelLoad;
	}

	//Time since we were born.
	float Now()
	{
		// Time.timeSinceLevelLoad restarts at each scene load, so a birthTime left over from an
		// earlier scene would give a negative age.
		float now = Time.timeSinceLevelLoad - birthTime;
		if (now < 0)
		{
			//We must have crossed over a scene boundary, so reset the birthtime.
			ResetBirthTime();
			now = 0;
		}

		return now;
	}

	//Update the fade over time if necessary.
	void Update()
	{
		float now = Now();

		float newProgress;
		// The comparison is strict, so nothing is written while the age equals the delay.
		if (now > fadeDelay)
		{
			// Example: savedVolume 1, targetVolume 0.2, delay 2, duration 4 and an age of 4 give
			// progress (4-2)/4 = 0.5, so the volume is 1 + 0.5*(0.2-1) = 0.6.
			if (now <= fadeDelay + fadeDuration)
			{
				//Fade is indicated.
				newProgress = (now - fadeDelay) / fadeDuration;

				//Apply optional fade rate modifier.
				if (fadeInterpolation != null && fadeInterpolation.keys.Length > 0)
					newProgress = fadeInterpolation.Evaluate(newProgress);

				//Fade over time to target volume.
				float thisContribution = savedVolume + (newProgress * (targetVolume - savedVolume));

				// A curve can return values outside 0..1. DoFade clamps the result.
				DoFade(thisContribution);
			}
			else
			{
				//Finish fade.
				DoFade(targetVolume);
				
				//Deactivate?
				if (resetOnComplete)
					gameObject.SetActive(false);
				else
					//all done
					enabled = false;
			}
		}
	}

	//Fade the Audio Source volume value(s).	
	void DoFade(float volume)
	{
		// If Start has disabled the component, this prevents any volume from being written.
		if (!enabled)
			return;

		//Clamp in case of curves going outside the value bounds.
		float thisValue = Mathf.Clamp(volume, 0f, 1f);

		//Do each Audio Source volume over time.
		if (savedAudios.Length > 0)
		{
			// Every captured source is set to the same volume, whatever volume it started at.
			foreach(AudioSource audio in savedAudios)
			{
				audio.volume = thisValue;
			}
		}
	}
}
