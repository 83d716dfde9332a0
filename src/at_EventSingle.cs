using UnityEngine;

/* Central manager for the trigger of single events, which are expressed as a call to the Event Manager's event step. 
 * Notes:
 * 	Useful for triggering a single event on a timed or collided event.
*/

[AddComponentMenu("Adventure Toolkit/Event/Event Single")]
public class at_EventSingle : MonoBehaviour
{
	[Tooltip("The Event Manager object to call when this event is triggered.")]
	public GameObject eventManager;				// Reference to an Event Manager object to relay to upon trigger
	[Tooltip("The Event Step index to request when this event is triggered. Like all arrays, the first element has an index of zero.")]
	public int eventStep;						// Which Event Step from the Event Manager to fire
	[Tooltip("If true, call the event to be triggered based on time from activation of this tool. If false, call the event based on this Collider's trigger event.")]
	public bool relayOnActivate;							// If true, triggers based on time from activation, else on collider trigger events
	[Tooltip("Time in seconds from activation of this tool until the event can be triggered. Note this tool will then continue to attempt to trigger the event if Conditional If Active refers to a currently deactivated object.")]
	public float relayDelay;							// The time desired to delay the triggering of the event
	[Tooltip("Optional reference to a specific object to allow during this Collider's trigger event. If this is null, any capsule collider or character controller will be considered valid.")]
	public GameObject validCollider;					// Optional reference to a game object whose collider component is a valid trigger event source
	[Tooltip("Optional reference to an object whose activation state will determine whether the event will be called. The event will only be triggered if and when the object is active.")]
	public GameObject conditionalIfActive;				// Optional reference to an object whose active state must be active to trigger the event
	[Tooltip("If true, this tool will update based on a fixed measure of time, used just prior to physics updates on Rigidbody objects. If false, this will be updated each frame, which is variable and can be slightly out of sync with physics.")]
	public bool useFixedUpdate;                         // If true, use a fixed measure of time not subject to the variance of the Update call order
	[Tooltip("If true, will deactivate this game object upon trigger and respect any Relay Delay upon re-activation. If false, will disable this component instead.")]
	public bool resetOnTrigger;							// If true, performs a GameObject Deactivation on trigger effect causing a Reset on next Activation. If false, utilizes an internal timer and Component Disable on trigger effect
	[Tooltip("If true, this tool will work with only 2D collider components. If false, this tool will work with only 3D collider components. This setting is only necessary if Relay On Activate is false.")]
	public bool configureFor2D;							// If true, configures event for checking Collider 2D components, else configures event for checking Collider (3D) components

	float birthTime;

	at_EventManager manager;
	
	/// <summary>
	/// Set only after a real request, so a blocked conditional keeps retrying each update until the
	/// object becomes active.
	/// </summary>
	bool triggered;

	bool logging;

	//==================================== MonoBehaviour methods
	
	void Awake()
	{
		logging = Debug.isDebugBuild;
	}
	
	/// <summary>
	/// Only the reset mode clears triggered and the timer; a disabled-component finish is not
	/// undone by re-enabling.
	/// </summary>
	void OnEnable()
	{
		// If we're supposed to reset
		if (resetOnTrigger == true)
		{
			// Initialize the redundant Component Disable parameters
			triggered = false;
			ResetBirthTime();
		}
	}
	
	void Start()
	{
		// Holders
		Collider collider3D = this.gameObject.GetComponent<Collider>();
		Collider2D collider2D = this.gameObject.GetComponent<Collider2D>();

		// If we're ignoring activation, we will use colliders for trigger events, so we need to validate
		if (relayOnActivate == false)
		{
			// Determine which collider components we can use
			if ((configureFor2D == false && collider3D == null) || (configureFor2D == true && collider2D == null))
			{
				if (logging == true)
					Debug.LogError("--- EventSingle [Start] : " + this.gameObject.name + " Relay On Activate is false but a valid collider component is missing, which is required to detect collision. Remember to set Is Trigger to true. Aborting.");
				this.enabled = false;
			}
			else
				// Validate Is Trigger on the provided collider
				if ((configureFor2D == false && collider3D.isTrigger == false) || (configureFor2D == true && collider2D.isTrigger == false))
				{
					// If the 1st element isn't a trigger, see if there are more
					if (this.gameObject.GetComponents<Collider>().Length < 2)
					{
						if (logging == true)
							Debug.LogError("--- EventSingle [Start] : " + this.gameObject.name + " Relay On Activate is false but collider component Is Trigger is false. Aborting.");
						this.enabled = false;
					}
					else
					{
						if (logging == true)
							Debug.LogError("--- EventSingle [Start] : " + this.gameObject.name + " Relay On Activate is false but multiple collider components exist and the first is Is Trigger false. Have only this trigger collider on this object, or ensure the trigger collider is attached first. Aborting.");
						this.enabled = false;
					}
				}
		}

		// Validate Event Manager is present
		if (eventManager == null)
		{
			if (logging == true)
				Debug.LogError("--- EventSingle [Start] : " + this.gameObject.name + " Event Manager is missing. Aborting.");
			this.enabled = false;
		}
		else
		{
			// Retrieve Event Manager component
			manager = eventManager.GetComponent<at_EventManager>();
			if (manager == null)
			{
				if (logging == true)
					Debug.LogError("--- EventSingle [Start] : " + this.gameObject.name + " Event Manager object " + eventManager + " has no Event Manager component. Aborting.");
				// Execution continues after this disable; the trigger callbacks only check
				// enabled, and enabled is now false, so DoTrigger is not reached with a null
				// manager.
				this.enabled = false;
			}
		
			// If we have specified an object for trigger collider checks
			if (validCollider != null)
			{
				// Check object for the collider component desired
				if (configureFor2D == true)
					collider2D = validCollider.GetComponent<Collider2D>();
				else
					collider3D = validCollider.GetComponent<Collider>();
			}

			// Warn if we have a specified trigger collider lacking the collider component desired
			if (relayOnActivate == false && validCollider != null && ((configureFor2D == false && collider3D == null) || (configureFor2D == true && collider2D == null)))
			{
				if (logging == true)
					Debug.LogWarning("--- EventSingle [Start] : " + this.gameObject.name + " Valid Collider has no collider component. Will validate any capsule collider.");
				validCollider = null;
			}

			// Prepare for first Update, if any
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
		// This requirement both trims unneeded tests and guarantees the result of the trigger once, achieving no supporting Update result
		if (useFixedUpdate == true || relayOnActivate == false || triggered == true)
			return;
		
		// The relayOnActivate test repeats the early return above and never changes the result.
		if (Now() > relayDelay && relayOnActivate == true)
			DoTrigger();
	}

	void FixedUpdate()
	{
		// This requirement both trims unneeded tests and guarantees the result of the trigger once, achieving no supporting FixedUpdate result
		if (useFixedUpdate == false || relayOnActivate == false || triggered == true)
			return;
		
		if (Now() > relayDelay && relayOnActivate == true)
			DoTrigger();
	}

	void OnTriggerEnter(Collider other)
	{
		// Leave early if this component is disabled, relays on activation or is configured for 2D
		if (this.enabled == false || relayOnActivate == true || configureFor2D == true)
			return;
		
		// Determine whether we have a specific object to attend or if we are interested in capsule colliders or character controllers
		if (validCollider != null)
		{
			// validCollider must itself carry a Collider; a contact from its child collider fails
			// the object comparison.
			if (validCollider.GetComponent<Collider>() != null && other.gameObject == validCollider)
				DoTrigger();
		}
		else
		{
			// Matches the exact runtime type, so derived or other collider shapes are ignored.
			if (other.GetType() == typeof(CapsuleCollider) || other.GetType() == typeof(CharacterController))
				DoTrigger();
		}
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		// Leave early if this component is disabled, relays on activation or is not configured for 2D
		if (this.enabled == false || relayOnActivate == true || configureFor2D == false)
			return;
		
		// Determine whether we have a specific object to attend
		if (validCollider != null)
		{
			if (validCollider.GetComponent<Collider2D>() != null && other.gameObject == validCollider)
				DoTrigger();
		}
		else
			DoTrigger();
	}
	
	/// <summary>
	/// When the conditional object is inactive nothing changes, so timed mode retries every update
	/// and contact mode waits for the next entry.
	/// </summary>
	void DoTrigger()
	{
		// Check for conditional prerequisite if we have one
		if (conditionalIfActive != null && conditionalIfActive.activeInHierarchy == false)
			return;
			
		// Request trigger of Event Manager Step
		manager.RequestEventStep(eventStep);
	
		// Block future redundant triggers
		triggered = true;
		
		// Control whether we react only upon Activate or other toggles
		if (resetOnTrigger == true)
			this.gameObject.SetActive(false);
		else
			this.enabled = false;
	}
}
