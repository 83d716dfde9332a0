/*
 * Calls a named method on every script of a receiver object through SendMessage. The call happens
 * either once Relay Delay seconds have passed since activation, or when a qualifying collider
 * enters this object's trigger. Start checks the setup: a trigger collider of the chosen 2D or 3D
 * kind, a receiver, and a public method of that name on one of its scripts. Any failure disables
 * the component. Update or FixedUpdate, chosen by Use Fixed Update, and the two trigger handlers
 * all lead into DoTrigger. DoTrigger converts Value To Pass to the chosen type, sends the call,
 * and then deactivates the object or disables this component.
 */
using UnityEngine;
using System.Reflection;

// Event - Script Trigger
// This component triggers a call to the method of another component anywhere.

[AddComponentMenu("Adventure Toolkit/Event/Script Trigger")]
public class at_ScriptTrigger : MonoBehaviour {
	[Tooltip("The object whose script component is to be called. Note that this call will broadcast to every script component on this object.")]
	public GameObject receiverObject;
	[Tooltip("The method or function to call on the Receiver Object. This method must be public, and it may take one or zero arguments below as Value To Pass. This string is the name of the method, without parenthesis.")]
	public string methodToCall;
	[Tooltip("Optional method value to send with the call as an argument. This allows the script method to receive data with the call event. Be sure to set an appropriate Value Type.")]
	public string valueToPass;
	[Tooltip("The type of data represented with Value To Pass, if any.")]
	public ValueType valueType;
	[Tooltip("If true, call the event to be triggered based on time from activation of this tool. If false, call the event based on this Collider's trigger event.")]
	public bool relayOnActivate;
	[Tooltip("Time in seconds from activation of this tool until the method is called.")]
	public float relayDelay;
	[Tooltip("Optional reference to a specific object to allow during this Collider's trigger event. If this is null, any capsule collider or character controller will be considered valid.")]
	public GameObject validCollider;
	[Tooltip("If true, this tool will update based on a fixed measure of time, used just prior to physics updates on Rigidbody objects. If false, this will be updated each frame, which is variable and can be slightly out of sync with physics.")]
	public bool useFixedUpdate;
	[Tooltip("If true, will deactivate this game object upon calling the Receiver Object and repeat the call upon re-activation. If false, will disable this component instead.")]
	public bool resetOnTrigger;
	[Tooltip("If true, this tool will work with only 2D collider components. If false, this tool will work with only 3D collider components. This setting is only necessary if Relay On Activate is false.")]
	public bool configureFor2D;
	
	/// <summary>
	/// Selects how DoTrigger converts Value To Pass. Unity saves the choice as its integer, so
	/// reordering the members changes existing settings.
	/// </summary>
	public enum ValueType{ None, Boolean, Integer, Float, String }
	
	/// <summary>
	/// Level time in seconds at which the current relay countdown began. Now measures from it, and
	/// ResetBirthTime sets it.
	/// </summary>
	private float birthTime;
	private bool logging; // Debug only
	
	// Setup
	void Awake()
	{
		logging = Debug.isDebugBuild;
	}
	
	// Setup state when activated
	void OnEnable()
	{
		// OnEnable runs again each time the object is reactivated after DoTrigger deactivated it,
		// so the delay counts from the new activation. On first activation it runs before Start,
		// which resets the time again.
		if(resetOnTrigger) ResetBirthTime();
	}
	
	// Setup
	void Start()
	{
		// Local vars
		Collider collider3D = gameObject.GetComponent<Collider>();
		Collider2D collider2D = gameObject.GetComponent<Collider2D>();
		bool foundMethod;
		System.Type type;
		
		// Collider checks apply only to trigger mode; when relaying on activation, this object
		// needs no collider.
		if(!relayOnActivate)
		{
			if(!configureFor2D)
			{
				if(collider3D == null)
				{
					if(logging) Debug.LogError ("--- ScriptTrigger [Start] : " +gameObject.name+ " Relay On Activate is false but a valid collider component is missing, which is required to detect collision. Remember to set Is Trigger to true. Aborting.");
					enabled = false;
				}
				else
				{
					if(!collider3D.isTrigger)
					{
						// GetComponent returns a single collider, so counting all of them tells a
						// lone non-trigger collider apart from a case where another collider is
						// the trigger but was not the one returned. Both cases disable the
						// component; only the message differs.
						if(gameObject.GetComponents<Collider>().Length < 2)
						{
							if(logging) Debug.LogError ("--- ScriptTrigger [Start] : " +gameObject.name+ " Relay On Activate is false but collider component Is Trigger is false. Aborting.");
							enabled = false;
						}
						else
						{
							if(logging) Debug.LogError ("--- ScriptTrigger [Start] : " +gameObject.name+ " Relay On Activate is false but multiple collider components exist and the first is Is Trigger false. Have only this trigger collider on this object, or ensure the trigger collider is attached first. Aborting.");
							enabled = false;
						}
					}
				}
			}
			else
			{
				if(collider2D == null)
				{
					if(logging) Debug.LogError ("--- ScriptTrigger [Start] : " +gameObject.name+ " Relay On Activate is false but a valid collider2D component is missing, which is required to detect collision. Remember to set Is Trigger to true. Aborting.");
					enabled = false;
				}
				else
				{
					if(!collider2D.isTrigger)
					{
						if(gameObject.GetComponents<Collider2D>().Length < 2)
						{
							if(logging) Debug.LogError ("--- ScriptTrigger [Start] : " +gameObject.name+ " Relay On Activate is false but collider2D component Is Trigger is false. Aborting.");
							enabled = false;
						}
						else
						{
							if(logging) Debug.LogError ("--- ScriptTrigger [Start] : " +gameObject.name+ " Relay On Activate is false but multiple collider2D components exist and the first is Is Trigger false. Have only this trigger collider on this object, or ensure the trigger collider is attached first. Aborting.");
							enabled = false;
						}
					}
				}
			}
		}
		
		// These checks run even if a collider check has already disabled the component, so every
		// problem found is logged in one pass.
		if(receiverObject == null)
		{
			if(logging) Debug.LogError ("--- ScriptTrigger [Start] : " +gameObject.name+ " Receiver Object is missing. Aborting.");
			enabled = false;
		}
		else
		{
			if(receiverObject.GetComponents<MonoBehaviour>().Length == 0)
			{
				if(logging) Debug.LogError ("--- ScriptTrigger [Start] : " +gameObject.name+ " Receiver Object has no Mono Behaviour scripts attached to call. Aborting.");
				enabled = false;
			}
			else
			{
				if(methodToCall == "")
				{
					if(logging) Debug.LogError ("--- ScriptTrigger [Start] : " +gameObject.name+ " Method To Call is empty. Aborting.");
					enabled = false;
				}
				else
				{
					foundMethod = false;
					
					foreach(MonoBehaviour s in receiverObject.GetComponents<MonoBehaviour>())
					{
						type = s.GetType();
						
						// GetMethods with no arguments lists public instance and static methods,
						// inherited ones included. The match is by name only, so parameters are
						// not checked, and one match on any script is enough.
						foreach(MethodInfo method in type.GetMethods())
						{
							if(method.Name == methodToCall)
							{
								foundMethod = true;
								break;
							}
						}
						if(foundMethod) break;
					}
					
					if(!foundMethod)
					{
						if(logging)
						{
							// A name typed with parentheses gets its own message, because the
							// field expects the bare method name.
							if(methodToCall.Contains ("(") || methodToCall.Contains (")")) 
							{ 
								Debug.LogError ("--- ScriptTrigger [Start] : " +gameObject.name+ " Receiver Object " +receiverObject.name+ " Method To Call " +methodToCall+ " contains parentheses. Aborting.");
							}
							else 
							{ 
								Debug.LogError ("--- ScriptTrigger [Start] : " +gameObject.name+ " Receiver Object " +receiverObject.name+ " has no public Method To Call named " +methodToCall+ ". Aborting.");
							}
						}
						enabled = false;
					}
				}
			}
		}		
		
		// From here collider3D and collider2D refer to the Valid Collider's components, not this
		// object's own, and serve only the warnings below.
		if(validCollider != null)
		{
			if(!configureFor2D) collider3D = validCollider.GetComponent<Collider>();
			else collider2D = validCollider.GetComponent<Collider2D>();
		}
		
		// In relay mode the Valid Collider is never used, so these warnings apply only to trigger
		// mode.
		if(!relayOnActivate && validCollider != null)
		{
			if(!configureFor2D && collider3D == null)
			{
				if(logging) Debug.LogWarning ("--- ScriptTrigger [Start] : " +gameObject.name+ " Valid Collider " +validCollider.name+ " has no collider component. Will accept any capsule collider.");
				// Clearing it makes OnTriggerEnter fall back to accepting any CapsuleCollider or
				// CharacterController.
				validCollider = null;
			}
			else
			{
				if(configureFor2D && collider2D == null)
				{
					if(logging) Debug.LogWarning ("--- ScriptTrigger [Start] : " +gameObject.name+ " Valid Collider " +validCollider.name+ " has no collider2D component. Will accept any collider2D.");
					validCollider = null;
				}
			}
		}
		
		// Start runs after the first OnEnable, so on first activation the delay counts from here.
		ResetBirthTime();
	}
	
	
	
	// Current time
	void ResetBirthTime()
	{
		birthTime = Time.timeSinceLevelLoad;
	}
	
	// Measure of time from birth
	float Now()
	{
		// Time.timeSinceLevelLoad restarts when a level loads, so for an object that outlives a
		// load the difference goes negative. The clock then restarts. Example: birthTime 30 and a
		// new level at 2 s gives -28, so birthTime becomes 2 and Now returns 0.
		float time = Time.timeSinceLevelLoad - birthTime;
		if(time < 0f)
		{
			ResetBirthTime();
			time = 0f;
		}
		return time;
	}
	
	
	
	// Process
	void Update()
	{
		// The comparison is strict. Example: with relayDelay 2 and birthTime 10, the call fires on
		// the first frame where level time exceeds 12. With relayDelay 0 it fires on a later
		// frame, once level time has advanced past Start's.
		if(!useFixedUpdate && relayOnActivate)
		{
			if(Now () > relayDelay) DoTrigger();
		}
	}
	
	// Process in alignment with physics
	void FixedUpdate()
	{
		// Same test as Update, but run at the physics rate, which can be zero or several times per
		// rendered frame.
		if(useFixedUpdate && relayOnActivate)
		{
			if(Now () > relayDelay) DoTrigger();
		}
	}
	
	// Detect collision events
	void OnTriggerEnter(Collider other)
	{
		// Unity delivers trigger messages even to disabled components, so enabled is checked here.
		// Both a failed Start check and a finished trigger leave it false.
		if(!enabled || relayOnActivate || configureFor2D) return;
		
		if(validCollider != null)
		{
			// The entering collider must belong to the Valid Collider object itself; a collider on
			// a child or parent of it does not match.
			if(validCollider.GetComponent<Collider>() == null || other.gameObject != validCollider) return;
			else DoTrigger();
		}
		else
		{
			// Comparing with GetType requires these exact types, so box, sphere, mesh and other
			// colliders never trigger here.
			if(other.GetType() == typeof(CapsuleCollider) || other.GetType() == typeof(CharacterController)) DoTrigger();
		}
	}
	
	// Detect collision events
	void OnTriggerEnter2D(Collider2D other)
	{
		if(!enabled || relayOnActivate || !configureFor2D) return;
		
		if(validCollider != null)
		{
			// Without a Valid Collider, any Collider2D that enters triggers the call.
			if(validCollider.GetComponent<Collider2D>() == null || other.gameObject != validCollider) return;
			else DoTrigger();
		}
		else DoTrigger();
	}
	
	// Call method
	void DoTrigger()
	{	
		if(!enabled) return; // indirectly disabled by 2D/3D collision event mix up
		
		if(receiverObject == null)
		{
			if(logging) Debug.LogError ("--- ScriptTrigger [DoTrigger] : " +gameObject.name+ " Receiver Object is missing. Aborting.");
		}
		else
		{
			if(methodToCall != "")
			{
				// With None, the method is called without an argument.
				switch(valueType)
				{
				case ValueType.None: receiverObject.SendMessage(methodToCall, SendMessageOptions.DontRequireReceiver); break;
				case ValueType.Boolean: 
						// Accepts "true" or "false" in any letter case, or "1" or "0". Any other
						// text sends nothing but still reaches the deactivation step below.
						if(valueToPass.ToLower() == "true" || valueToPass == "1") receiverObject.SendMessage(methodToCall, true, SendMessageOptions.DontRequireReceiver);
						else if(valueToPass.ToLower() == "false" || valueToPass == "0") receiverObject.SendMessage(methodToCall, false, SendMessageOptions.DontRequireReceiver);
						break;
				// int.Parse and float.Parse throw on text they cannot read, such as an empty Value
				// To Pass. The throw ends DoTrigger before the deactivation step.
				case ValueType.Integer: receiverObject.SendMessage(methodToCall, int.Parse (valueToPass), SendMessageOptions.DontRequireReceiver); break;
				case ValueType.Float: receiverObject.SendMessage(methodToCall, float.Parse (valueToPass), SendMessageOptions.DontRequireReceiver); break;
				case ValueType.String: receiverObject.SendMessage(methodToCall, valueToPass, SendMessageOptions.DontRequireReceiver); break;
				}
			}
		}
		// Deactivating the whole object lets a later reactivation run OnEnable and fire again.
		// Otherwise only this component is disabled, which stops Update, while the checks of
		// enabled block further trigger calls.
		if(resetOnTrigger) gameObject.SetActive(false);
		else enabled = false;
	}

}
