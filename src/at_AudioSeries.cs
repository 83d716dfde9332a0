using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A tool to play a sequence of audio as defined in the Inspector, activated upon this component.
/// </summary>
[AddComponentMenu("Adventure Toolkit/Audio/Audio Series")]
public class at_AudioSeries : MonoBehaviour
{
	#region VARIABLES
	// Logging
	private bool logging = false;
	
	// Inspector
	[Tooltip("A list of audio objects to play in sequence.")]
	public List<Step> audioSteps = new List<Step>();
	[Tooltip("Optional object to activate upon completion of this audio series.")]
	public GameObject activateOnComplete;
	[Tooltip("If true, will deactivate this game object upon completion of the series and repeat the series upon re-activation. If false, will disable this component instead.")]
	public bool resetOnComplete = false;
	
	// Internal
	private bool currentlyRunning = false;
	private int currentAudio = 0;
	private int currentStep = 0;
	private bool currentPlaying = false;
	private float birthTime;
	private float nextAudioTime;
	#endregion
	
	void Awake ()
	{
        logging = Debug.isDebugBuild;
	}
	
	void OnEnable ()
	{
		if (resetOnComplete)
		{
			currentStep = 0;
			currentlyRunning = true;
			// Restarting a series replays from the first step; an empty step list is left for
			// Start to report.
			if (audioSteps.Count > 0) nextAudioTime = audioSteps[currentStep].timePadding;
			// The step delay is measured from this moment, so the first clip waits timePadding
			// seconds after re-activation.
			ResetBirthTime();
		}
		// Runs on every enable, so the current clip is placed under its step's audioParent before
		// it is first activated.
		LockToAudioParent();
	}
	
	void Start ()
	{
		AudioSource thisAudio = null;
		// Validate each step
		foreach(Step thisStep in audioSteps) 
		{
			if (thisStep.audioSequence.Count == 0) 
			{
				if (logging) Debug.LogWarning ("--- AudioSeries [Start] : " + this.gameObject.name + " Step " + thisStep.stepLabel + " Audio Series array is empty. Will ignore.");
				continue;
			}
			// Validate the series
			foreach(GameObject thisAudioObj in thisStep.audioSequence) 
			{
				// Check for the existence of the object
				if (thisAudioObj == null) 
				{
					if (logging) Debug.LogWarning ("--- AudioSeries [Start] : " + this.gameObject.name + " Step " + thisStep.stepLabel + " an Audio Series reference is missing. Will abort at that point in the series.");
					continue;
				}
				thisAudio = thisAudioObj.GetComponent<AudioSource>();
				// Check the existence of Audio Source and audio Clip
				if (thisAudio == null || thisAudio.clip == null)
				{
					if (logging) Debug.LogWarning ("--- AudioSeries [Start] : " + this.gameObject.name + " Step " + thisStep.stepLabel + " an Audio Series reference " + thisAudioObj.name + " is missing either and audio source component or an assigned audio clip. Will ignore.");
					continue;
				}
				// Disable the object initially
				if (thisAudioObj.activeInHierarchy) thisAudioObj.SetActive(false);
			}
		}
		// Validate at least one step
		if (audioSteps.Count == 0) 
		{
			if (logging) Debug.LogError ("--- AudioSeries [Start] : " + this.gameObject.name + " Audio Steps array is empty. Aborting.");
			this.enabled = false;
			return;
		}
		// Validate the initial step
		if (audioSteps[currentStep].audioSequence.Count == 0) 
		{
			if (logging) Debug.LogError ("--- AudioSeries [Start] : " + this.gameObject.name + " initial Audio Step " + audioSteps[currentStep].stepLabel + " Audio Series array is empty. Aborting.");
			this.enabled = false;
		}
		// Validate the first object of the initial step
		else if (audioSteps[currentStep].audioSequence[currentAudio] == null)
		{
			if (logging) Debug.LogError ("--- AudioSeries [Start] : " + this.gameObject.name + " initial Current Step index " + audioSteps[currentStep].stepLabel + " points to a missing Audio Object. Aborting.");
			this.enabled = false;
		}
		// Otherwise, start the series
		else currentlyRunning = true;
		// Stays true when a check above failed only if it had already disabled the component, so
		// the first step's delay and object are applied only for a series that will run.
		if (this.enabled)
		{
			nextAudioTime = audioSteps[currentStep].timePadding;
			// Activate the optional object if it exists
			if (audioSteps[currentStep].activateOnStep != null) audioSteps[currentStep].activateOnStep.SetActive(true);
		}
		ResetBirthTime();
	}

	private void ResetBirthTime()
	{
		// Used for adding time delays within the series
		birthTime = Time.timeSinceLevelLoad;
	}
	
	private float Now()
	{
		// Used for adding time delays within the series
		float now = Time.timeSinceLevelLoad - birthTime;
		// A negative value means the level clock restarted below the recorded birth time;
		// re-basing keeps step delays from stalling.
		if (now < 0f)
		{
			ResetBirthTime();
			now = 0f;
		}
		return now;
	}
	
	void Update ()
	{
		AudioSource thisAudio = null;
		float now = Now();
		// Now() is called before this check so the clock is re-based even while the series is
		// idle.
		if (!currentlyRunning) return;
		// Validate current step
		if (currentStep >= audioSteps.Count) 
		{
			if (logging) Debug.LogError ("--- AudioSeries [Update] : " + this.gameObject.name + " current Audio Step " + currentStep + " out of range. Aborting.");
			this.enabled = false;
			return;
		}
		// Step is done, go to the next
		if (currentAudio >= audioSteps[currentStep].audioSequence.Count) 
		{
			// Each step's activateOnStep object is switched on as the step is entered, including
			// after the last clip of the previous step.
			currentStep ++;
			// Activate the optional object if it exists
			if (currentStep < audioSteps.Count && audioSteps[currentStep].activateOnStep != null) audioSteps[currentStep].activateOnStep.SetActive(true);
			currentAudio = 0;
			// The series is complete
			if (currentStep >= audioSteps.Count) 
			{
				if (activateOnComplete != null) activateOnComplete.SetActive(true);
				// Deactivating the object, rather than disabling the component, lets OnEnable
				// restart the series when it is re-activated.
				if (resetOnComplete) this.gameObject.SetActive(false);
				else this.enabled = false;
			}
			else LockToAudioParent();
		}
		// Play the step
		else 
		{
			if (audioSteps[currentStep].audioSequence[currentAudio] != null) thisAudio = audioSteps[currentStep].audioSequence[currentAudio].GetComponent<AudioSource>();
			if (!currentPlaying) 
			{
				if (audioSteps[currentStep].audioSequence[currentAudio] == null || thisAudio == null) 
				{
					if (logging) Debug.LogError ("--- AudioSeries [Update] : " + this.gameObject.name + " Step " + audioSteps[currentStep].stepLabel + " an Audio Sequence reference is missing or invalid. Aborting.");
					this.enabled = false;
					return;
				}
				// An audio object with no clip was ignored at Start, so it is skipped
				if (thisAudio.clip == null)
				{
					currentAudio ++;
					LockToAudioParent();
				}
				// If the clip is somehow activated externally, start sequence
				else if (thisAudio.isPlaying) currentPlaying = true;
				else
				{
					// Activating the object starts its clip; currentPlaying is set on a later
					// frame, once isPlaying reports true.
					if (now >= nextAudioTime) audioSteps[currentStep].audioSequence[currentAudio].SetActive(true);
				}
			}
			else 
			{
				// If the clip is done, disable and move to the next
				if (!thisAudio.isPlaying)
				{
					audioSteps[currentStep].audioSequence[currentAudio].SetActive(false);
					currentPlaying = false;
					// After the last clip of a step the next step's padding is used, if there is
					// a next step.
					if (currentAudio + 1 < audioSteps[currentStep].audioSequence.Count || currentStep+1 >= audioSteps.Count) nextAudioTime = now + audioSteps[currentStep].timePadding;
					else nextAudioTime = now + audioSteps[currentStep+1].timePadding;
					// Advancing past the last index makes the next Update move to the next step.
					currentAudio ++;
					LockToAudioParent();
				}
			}
		}
	}
	
	private void LockToAudioParent()
	{
		// Guards every index so that a finished step, an empty sequence or a missing parent leaves
		// positions unchanged.
		if (currentStep < audioSteps.Count && audioSteps[currentStep].audioParent != null && currentAudio < audioSteps[currentStep].audioSequence.Count && audioSteps[currentStep].audioSequence[currentAudio] != null)
		{
			audioSteps[currentStep].audioSequence[currentAudio].transform.position = audioSteps[currentStep].audioParent.transform.position;
			audioSteps[currentStep].audioSequence[currentAudio].transform.parent = audioSteps[currentStep].audioParent.transform;
		}
	}

	[System.Serializable]
	public class Step
	{
		[Tooltip("Optional name for this step. This will overwrite the generic 'Element' default label.")]
		public string stepLabel;
		[Tooltip("A list of audio objects to activate in sequence. An audio object is simply a game object with an Audio Source component.")]
		public List<GameObject> audioSequence;
		[Tooltip("Time in seconds between activation of each audio object in the Audio Sequence. Note all audio objects will be deactivated upon activation of this tool, if they are not already.")]
		public float timePadding;
		[Tooltip("Optional object to activate upon reaching this Audio Step.")]
		public GameObject activateOnStep;
		[Tooltip("Optional object to parent audio objects to, and define position for, when first activated.")]
		public GameObject audioParent;
	}
}
