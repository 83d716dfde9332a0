using UnityEngine;

/* Central manager for the trigger of series of events, which are expressed as calls to the Event Manager's event steps
 * Notes:
 * 	Useful for creating an activation sequence, such as barriers dissipating over issue of a timed puzzle.
*/

[AddComponentMenu("Adventure Toolkit/Event/Event Series")]
public class at_EventSeries : MonoBehaviour
{
	/// <summary>
	/// One element of a series: which manager step to request and how long to wait after the
	/// previous element.
	/// </summary>
	[System.Serializable]
	public class eStep
	{
		[Tooltip("The Event Step index to request from the Event Manager when this event is triggered. Like all arrays, the first element has an index of zero.")]
		public int eventStep;										// Which Event Step from the Event Manager to fire at this element in the series
		[Tooltip("Time in seconds from reaching this step in the sequence until the event is triggered and the next step is reached.")]
		public float eventDelay;									// The time to delay prior to firing the associated event step
	}
	
	[Tooltip("The Event Manager object to call when this event is triggered.")]
	public GameObject eventManager;					// Reference to an Event Manager object to relay to upon trigger
	
	[Tooltip("A list of event steps to trigger in sequence.")]
	public eStep[] eventSequence;									// List of event steps and their respective delays
	
	[Tooltip("If true, this tool will update based on a fixed measure of time, used just prior to physics updates on Rigidbody objects. If false, this will be updated each frame, which is variable and can be slightly out of sync with physics.")]
	public bool useFixedUpdate;                     // If true, use a fixed measure of time not subject to the variance of the Update call order
	
	[Tooltip("If true, will deactivate this game object upon completion of the sequence and repeat the sequence upon re-activation. If false, will disable this component instead.")]
	public bool resetOnComplete;					// If true, performs a GameObject Deactivation on event sequence complete which will cause a Reset on next Activation. If false, utilizes an internal timer and Component Disable on event sequence complete

	float birthTime;
	
	/// <summary>
	/// Cumulative target time since activation: each step's delay is added on top of the previous
	/// target, so delays 1, 2, 3 fire at 1, 3 and 6 seconds.
	/// </summary>
	float eventDelay;
	
	int currentStep;
	
	at_EventManager manager;
	
	bool triggered;

	bool logging;

	//==================================== MonoBehaviour methods
	
	void Awake()
	{
		logging = Debug.isDebugBuild;
	}
	
	/// <summary>
	/// Only a completed series with resetOnComplete restarts on re-activation; a disabled-component
	/// finish stays finished.
	/// </summary>
	void OnEnable()
	{
		if (triggered == true && resetOnComplete == true)
		{
			currentStep = 0;
			// Uses index 0 without a length check, so an empty sequence is only survivable because
			// triggered is never set for it.
			eventDelay = eventSequence[currentStep].eventDelay;
			triggered = false;

			ResetBirthTime();
		}
	}

	void Start()
	{		
		// Validate Event Manager is present
		if (eventManager == null)
		{
			if (logging == true)
				Debug.LogError("--- EventSeries [Start] : " + this.gameObject.name + " Event Manager is missing. Aborting.");
			this.enabled = false;
		}
		else
		{
			// Retrieve Event Manager component
			manager = eventManager.GetComponent<at_EventManager>();
			if (manager == null)
			{
				if (logging == true)
					Debug.LogError("--- EventSeries [Start] : " + this.gameObject.name + " Event Manager object " + eventManager + " has no Event Manager component. Aborting.");
				this.enabled = false;
			}
			else
			{
				// Validate Event Manager's event steps
				if (manager.eventSteps == null || manager.eventSteps.Count == 0)
				{
					if (logging == true)
						Debug.LogError("--- EventSeries [Start] : " + this.gameObject.name + " Event Manager " + eventManager + " has no Event Steps defined. Aborting.");
					this.enabled = false;
				}
				else
				{
					// Check for 0 length event sequence
					if (eventSequence.Length == 0)
					{
						if (logging == true)
							Debug.LogError("--- EventSeries [Start] : " + this.gameObject.name + " Event Sequence is empty. Aborting.");
						
						this.enabled = false;
					}
					else
					{
						// Validate event and sequence steps are in bound
						for (int i = 0; i < eventSequence.Length; i++)
						{
							// Validate event step is in range relative to eventSteps
							if (this.eventSequence[i].eventStep < 0 || this.eventSequence[i].eventStep >= manager.eventSteps.Count)
							{
								if (logging == true)
									Debug.LogError("--- EventSeries [Start] : " + this.gameObject.name + " Event Sequence element " + i + " is set to an invalid Event Step index of " + this.eventSequence[i].eventStep + ". Aborting.");

								this.enabled = false;
							}

							// Negative delays are clamped to zero in the serialized array itself,
							// so the change persists for later resets.
							if (this.eventSequence[i].eventDelay < 0.0f)
							{
								if (logging == true)
									Debug.LogWarning("--- EventSeries [Start] : " + this.gameObject.name + " Event Sequence element " + i + " is set with a negative Event Delay value. Will use a value of zero.");

								this.eventSequence[i].eventDelay = 0.0f;
							}
						}
					}
				}
			}
		}

		// Prepare for first Update, if any
		if (this.enabled == true)
		{
			// Runs only when every check above passed; currentStep is 0 here on a first start.
			eventDelay = eventSequence[currentStep].eventDelay;
			ResetBirthTime();
		}
	}

	void ResetBirthTime()
	{
		birthTime = Time.timeSinceLevelLoad;
	}
	
	float Now()
	{
		float n = Time.timeSinceLevelLoad - birthTime;
		if (n < 0.0f)
		{
			ResetBirthTime();
			n = 0.0f;
		}
		return n;
	}

	void Update()
	{
		// Run on Update if we are not using FixedUpdate and we have not completed the sequence
		if (useFixedUpdate == true || triggered == true)
			return;
		
		// Trigger next event when across event delay
		if (Now() > eventDelay)
			DoTrigger();
	}

	void FixedUpdate()
	{
		// Run on FixedUpdate if we are using FixedUpdate and we have not completed the sequence
		if (useFixedUpdate == false || triggered == true)
			return;
		
		// Trigger next event when across event delay
		if (Now() > eventDelay)
			DoTrigger();
	}
	
	/// <summary>
	/// Fires one step per update: a zero-delay next step waits until the next Update or
	/// FixedUpdate, not the same call.
	/// </summary>
	void DoTrigger()
	{
		// Request trigger of Event Manager Step at current index in sequence
		manager.RequestEventStep(eventSequence[currentStep].eventStep);

		// Increment current step and if we have another one, set next delay
		currentStep++;
		if (currentStep >= eventSequence.Length)
		{
			triggered = true;

			if (resetOnComplete == true)
				this.gameObject.SetActive(false);
			else
				this.enabled = false;
		}
		else
			eventDelay += eventSequence[currentStep].eventDelay;
	}
}
