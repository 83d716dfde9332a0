using UnityEngine;

[AddComponentMenu("Adventure Toolkit/Action/Time Dilator")]
public class at_TimeDilator : MonoBehaviour 
{
	/// <summary>
	/// Applied directly to Time.timeScale, so it affects every time-scaled system in the scene.
	/// </summary>
	[Tooltip("The rate at which time till appear to pass, expressed as a number that is more than zero, where standard time is equal to one.")]
	public float timeDilation;

	[Tooltip("Time in seconds from activation of this tool until time is dilated.")]
	public float timeDilationDelay;

	[Tooltip("The duration of the time dilation event in seconds. The duration value will represent real world time if Dilate Duration below is true.")]
	public float timeDilationDuration;

	[Tooltip("If true, the duration specified above will be automatically scaled by Time Dilation at runtime, so the Dilation Duration value as configured can represent time in real world seconds. If false, the duration of the Time Dilation event itself will be dilated.")]
	public bool dilateDuration = true;

	[Tooltip("If true, will deactivate this game object upon completion of the time dilation event and repeat the event upon re-activation. If false, will disable this component instead.")]
	public bool resetOnComplete;

	private float birthTime;
	private bool isDilated = false;

	bool logging = false;

	void Awake()
	{
		logging = Debug.isDebugBuild;
	}

	void OnEnable()
	{
		if (resetOnComplete)
			ResetBirthTime();
	}

	// Switched off mid-dilation, as on a level change, time runs at its normal rate again.
	void OnDisable()
	{
		if (isDilated)
		{
			Time.timeScale = 1f;
			Time.fixedDeltaTime = 0.02f * Time.timeScale;
			isDilated = false;
		}
	}

	//Configure initial values and initialize variables;
	void Start()
	{
		// Duration is zeroed so the window check in Update can never open.
		if (timeDilation <= 0)
		{
			if (logging)
				Debug.LogWarning("--- TimeDilator [Start] : " + gameObject.name + " Time Dilation value is out of range. It must be more than zero. Aborting.");

			timeDilationDuration = 0f;
			enabled = false;
		}
		else
		{
			if (timeDilationDuration <= 0)
			{
				if (logging)
					Debug.LogWarning("--- TimeDilator [Start] : " + gameObject.name + " Time Dilation Duration value is out of range. It must be more than zero. Will use a value of zero.");

				timeDilationDuration = 0f;
			}
		}

		//Scale the duration so that it represents real time.
		if (dilateDuration)
			timeDilationDuration *= timeDilation;

		//Initialize the birth time.
		ResetBirthTime();
	}

	//Reset the birthtime.
	void ResetBirthTime()
	{
		birthTime = Time.timeSinceLevelLoad;
	}

	//Determine the time since we were born.
	float Now()
	{
		// Measured in scaled time, so the delay and duration elapse at the dilated rate once
		// dilation starts.
		float now = Time.timeSinceLevelLoad - birthTime;
		if (now < 0)
		{
			//We must have crossed over a scene boundary, so reset the birthtime.
			ResetBirthTime();
			now = 0;
		}

		return now;
	}

	//Update the time scale and fixed deltatime if necessary.
	void Update()
	{
		float now = Now();

		//Not yet begun, but is now ready.
		if (!isDilated && now > timeDilationDelay && now <= timeDilationDelay + timeDilationDuration)
		{
			Time.timeScale = timeDilation;
			// Keeps physics steps per scaled second constant; 0.02 is Unity's default fixed step,
			// e.g. 0.5 gives 0.01.
			Time.fixedDeltaTime = 0.02f * Time.timeScale;
			isDilated = true;
		}
		else if (now > timeDilationDelay + timeDilationDuration)
		{
			//Dilation has ended, or was too short to begin.
			Time.timeScale = 1f;
			Time.fixedDeltaTime = 0.02f * Time.timeScale;
			isDilated = false;
			
			//Deactivate?
			if (resetOnComplete)
				gameObject.SetActive(false);
			else
				enabled = false;
		}
	}
}
