using UnityEngine;

/// <summary>
/// Fires one change of the economy value, either after a delay from activation or when a qualifying
/// collider enters this object's trigger.
/// </summary>
[AddComponentMenu("Adventure Toolkit/Event/Economy Trigger")]
public class at_EconomyTrigger : MonoBehaviour
{
	[Tooltip("The Economy Manager to trigger.")]
	public at_EconomyManager economyManager;			// Reference to an Economy Manager object to trigger
	[Tooltip("The amount to change the managed economy value. This can be positive or negative number. If a time-based economy, any positive or negative value will begin the timer to run, while a zero value will cause the timer to stop.")]
	public float triggerAmount;							// The count amount desired by this trigger, offset to the meter by Economy Manager
	[Tooltip("If true, trigger the change in economy based on time from activation of this tool. If false, trigger based on this Collider's trigger event.")]
	public bool relayOnActivate;						// If true, triggers based on time from activation, else on collider trigger events
	[Tooltip("The number of seconds between the activation of this tool and the change in economy value.")]
	public float relayDelay;							// The time desired to delay the triggering of the event
	[Tooltip("Optional reference to a specific object to allow during this Collider's trigger event. If this is null, any capsule collider or character controller will be considered valid.")]
	public GameObject validCollider;					// Optional reference to a game object whose collider component is a valid trigger event source
	[Tooltip("If true, this tool will update based on a fixed measure of time, used just prior to physics updates on Rigidbody objects. If false, this will be updated each frame, which is variable and can be slightly out of sync with physics.")]
	public bool useFixedUpdate;                         // If true, use a fixed measure of time not subject to the variance of the Update call order
	[Tooltip("If true, will deactivate this tool upon trigger and repeat the trigger upon re-activation. If false, will disable this component instead.")]
	public bool resetOnTrigger;							// If true, performs a GameObject Deactivation on trigger effect causing a Reset on next Activation. If false, utilizes an internal timer and Component Disable on trigger effect
	[Tooltip("If true, this tool will work with only 2D collider components. If false, this tool will work with only 3D collider components. This setting is only necessary if Relay On Activate is false.")]
	public bool configureFor2D;							// If true, configures event for checking Collider 2D components, else configures event for checking Collider (3D) components

	bool logging;

	/// <summary>
	/// Time of last activation, in seconds since level load; Now() measures the relay delay from
	/// here.
	/// </summary>
	float birthTime;

	//==================================== MonoBehaviour methods
	
	void Awake()
	{
		logging = Debug.isDebugBuild;
		
		// Initialize the activation time
		birthTime = Time.timeSinceLevelLoad;
	}
	
	/// <summary>
	/// With resetOnTrigger the object is deactivated on trigger, so re-enabling restarts the delay
	/// from this moment.
	/// </summary>
	void OnEnable()
	{
		// If we're using GameObject Deactivate as the reset
		if (resetOnTrigger)
			ResetBirthTime();
	}
	
	void Start()
	{
		// Holders
		Collider collider3D = this.gameObject.GetComponent<Collider>();
		Collider2D collider2D = this.gameObject.GetComponent<Collider2D>();
		
		// Validate Economy Manager is present
		if (economyManager == null)
		{
			// Disabling here only stops Update and FixedUpdate; the trigger callbacks test enabled
			// themselves, and DoTrigger also checks the manager for null.
			if (logging)
				Debug.LogError("--- EconomyTrigger [Start] : " + this.gameObject.name + " Economy Manager is missing. Aborting.");
			this.enabled = false;
		}

		// Validate count trigger amount
		if (triggerAmount == 0.0f)
		{
			if (logging)
				Debug.LogWarning("--- EconomyTrigger [Start] : " + this.gameObject.name + " Trigger Amount is zero. Will ignore.");
		}

		// If we're ignoring activation, we will use colliders for trigger events, so we need to validate
		if (relayOnActivate == false)
		{
			// Determine which collider components we'll use
			if (configureFor2D == false)
			{
				// Validate there is a collider attached at all
				if (collider3D == null)
				{
					if (logging)
						Debug.LogError("--- EconomyTrigger [Start] : " + this.gameObject.name + " Relay On Activate is false but a valid Collider component is missing, which is required to detect collision. Remember to set Is Trigger to true. Aborting.");
					this.enabled = false;
				}
				else
				{
					// GetComponent returns only the first Collider, so a non-trigger first
					// collider fails validation even when a later one is a trigger.
					if (collider3D.isTrigger == false)
					{
						// If the 1st element isn't a trigger, see if there are more
						if (this.gameObject.GetComponents<Collider>().Length < 2)
						{
							if (logging)
								Debug.LogError("--- EconomyTrigger [Start] : " + this.gameObject.name + " Relay On Activate is false but Collider component Is Trigger is false. Aborting.");
							this.enabled = false;
						}
						else
						{
							if (logging)
								Debug.LogError("--- EconomyTrigger [Start] : " + this.gameObject.name + " Relay On Activate is false but multiple Collider components exist and the first is Is Trigger false. Have only this trigger Collider on this object, or ensure the trigger Collider is attached first. Aborting.");
							this.enabled = false;
						}
					}
				}
			}
			else
			{
				if (collider2D == null)
				{
					if (logging)
						Debug.LogError("--- EconomyTrigger [Start] : " + this.gameObject.name + " Relay On Activate is false but a valid Collider2D component is missing, which is required to detect collision. Remember to set Is Trigger to true. Aborting.");
					this.enabled = false;
				}
				else
				{
					if (collider2D.isTrigger == false)
					{
						// If the 1st element isn't a trigger, see if there are more
						if (this.gameObject.GetComponents<Collider2D>().Length < 2)
						{
							if (logging)
								Debug.LogError("--- EconomyTrigger [Start] : " + this.gameObject.name + " Relay On Activate is false but Collider2D component Is Trigger is false. Aborting.");
							this.enabled = false;
						}
						else
						{
							if (logging)
								Debug.LogError("--- EconomyTrigger [Start] : " + this.gameObject.name + " Relay On Activate is false but multiple Collider2D components exist and the first is Is Trigger false. Have only this trigger Collider on this object, or ensure the trigger Collider is attached first. Aborting.");
							this.enabled = false;
						}
					}
				}
			}
		}
		
		// If we have specified an object for trigger collider checks
		if (validCollider != null)
		{
			// Check object for the collider component desired
			if (configureFor2D == false)
				collider3D = validCollider.GetComponent<Collider>();
			else
				collider2D = validCollider.GetComponent<Collider2D>();
		}
		
		// Warn if we have a specified trigger collider lacking the collider component desired
		if (relayOnActivate == false && validCollider != null)
		{
			// If there isn't a valid collider on the specific object...
			if (configureFor2D == false && collider3D == null)
			{
				// Clearing validCollider makes the 3D callback accept any capsule collider or
				// character controller instead.
				if (logging)
					Debug.LogWarning("--- EconomyTrigger [Start] : " + this.gameObject.name + " Valid Collider " + validCollider.name + " has no Collider component. Will accept any capsule Collider.");
				validCollider = null;
			}
			else
				if (configureFor2D == true && collider2D == null)
				{
					// Clearing validCollider makes the 2D callback accept any Collider2D.
					if (logging)
						Debug.LogWarning("---EconomyTrigger [Start] : " + this.gameObject.name + " Valid Collider " + validCollider.name + " has no Collider2D component. Will accept any Collider2D.");
					validCollider = null;
				}
		}
	
		// Prepare for first Update, if any
		ResetBirthTime();
	}
	
	/// <summary>
	/// Called again at the end of Start, so the delay counts from the first frame rather than from
	/// Awake.
	/// </summary>
	void ResetBirthTime()
	{
		birthTime = Time.timeSinceLevelLoad;
	}

	/// <summary>
	/// Seconds since activation, never negative; a negative gap (level reload lowering
	/// timeSinceLevelLoad) resets the base to now and reports zero.
	/// </summary>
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
		if (useFixedUpdate == false)
		{
			if (relayOnActivate == true)
			{
				// Strictly greater, so a zero delay fires on the first update after the base time,
				// not on the same timestamp.
				if (Now() > relayDelay)
					DoTrigger();
			}
		}
	}

	void FixedUpdate()
	{
		if (useFixedUpdate == true)
		{
			if (relayOnActivate == true)
			{
				if (Now() > relayDelay)
					DoTrigger();
			}
		}
	}

	/// <summary>
	/// Unity still delivers trigger messages to disabled components, so the enabled check is what
	/// stops repeat triggers after DoTrigger disables this.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
		// Leave early if this component is disabled, relays on activation or is configured for 2D
		if (this.enabled == false || relayOnActivate == true || configureFor2D == true)
			return;
		
		// Determine whether we have a specific object to attend or if we are interested in capsule colliders or character controllers
		if (validCollider != null)
		{
			if (validCollider.GetComponent<Collider>() != null && other.gameObject == validCollider)
				DoTrigger();
		}
		else
		{
			// Exact type match: subclasses or other 3D collider shapes, such as a box or sphere,
			// are never accepted without a valid collider.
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
			// Without a valid collider, any Collider2D triggers, unlike the 3D path, which accepts
			// only capsules and character controllers.
			if (validCollider.GetComponent<Collider2D>() != null && other.gameObject == validCollider)
				DoTrigger();
		}
		else
			DoTrigger();
	}

	/// <summary>
	/// Fires at most once per activation: it either deactivates the whole object or disables this
	/// component.
	/// </summary>
	void DoTrigger()
	{
		// Call Economy Manager with desired amount to change pool
		if (economyManager != null)
			economyManager.TriggerCount(triggerAmount);
	
		// Control whether we react only upon Activate or other toggles
		if (resetOnTrigger == true)
			this.gameObject.SetActive(false);
		else
			this.enabled = false;
	}
}
