using UnityEngine;

[AddComponentMenu("Adventure Toolkit/Event/Counter Trigger")]

public class at_CounterTrigger : MonoBehaviour {

/*

This script activates another game object once a target number of triggers are met. A trigger can be met by colliding with this Game Object's collider, or by activating it entirely.

For example, in a scene in which it's necessary to shoot five enemy characters before being able to exit a room, configure a square trigger volume between the player and the exit, configuring this script to this trigger object and configure the link back to the door object. Make sure there is a character controller attached somewhere in the player's entire hierarchy.

*/

[Tooltip("If true, will count based on activation of this object. If false, will count based on this Collider's trigger event.")]
public bool countOnActivate; //If true, will count based on activation of this object. If false, will count based on this Collider's trigger event.
[Tooltip("The number to count to before activating another object.")]
public int targetCount = 1; //The number to count to before activating another object.
[Tooltip("The object to activate upon reaching the Target Count.")]
public GameObject activateOnComplete; //The object to activate upon reaching the Target Count.
[Tooltip("Optional reference to a specific object to allow during this Collider's trigger event. If this is null, any capsule collider or character controller will be considered valid.")]
public GameObject validCollider; //Optional condition to require when counting a trigger.
[Tooltip("If true, this tool will work with only 2D collider components. If false, this tool will work with only 3D collider components. This setting is only necessary if Count On Activate is false.")]
public bool configureFor2D; //If true, works with 2D colliders only; if false, with 3D colliders only.

bool logging; //A variable to hold whether the game is a debug build or not.

int currentCount;

bool reset; //Set by OnEnable; Update deactivates this object, which cannot be done while it is being activated.

//--- Awake() ---//

void Awake(){
	logging = Debug.isDebugBuild;
}

//--- OnEnable() ---//

void OnEnable(){
	if (countOnActivate){
		// With Count On Activate, every enable of this object counts as one hit, including the
		// first enable when the scene loads.
		currentCount ++;
		// Every enable deactivates this object again in Update, so another script can enable it
		// repeatedly to count. Once the count passes the target, equality never holds again.
		if (currentCount == targetCount && activateOnComplete != null) activateOnComplete.SetActive (true);
		reset = true;
	}
}

//--- Update() ---//

void Update(){
	if (reset){
		reset = false;
		gameObject.SetActive (false);
	}
}

//--- Start() ---//

void Start(){

/*

The Start() function on checks the values of the Start() and top-level properties to make sure some obvious configuration errors are detected.

*/

	if (activateOnComplete == null){
		if (logging)
			Debug.LogError("--- CounterTrigger [Start] : " + gameObject.name + " "+"Activate On Complete is missing. Aborting.");
		enabled = false;
	}
	
	// The collider checks only run when a Valid Collider is set, so a missing or non-trigger
	// collider on this object goes unreported otherwise.
	if (validCollider != null){
		//The valid collider must carry the kind of collider this tool is configured for.
		if (!configureFor2D && validCollider.GetComponent<Collider>() == null){
			if (logging) Debug.LogError("--- CounterTrigger [Start] : " + gameObject.name + " Valid Collider " + validCollider.name + " has no Collider. Aborting.");
			enabled = false;
		} else if (configureFor2D && validCollider.GetComponent<Collider2D>() == null){
			if (logging) Debug.LogError("--- CounterTrigger [Start] : " + gameObject.name + " Valid Collider " + validCollider.name + " has no Collider2D. Aborting.");
			enabled = false;
		}
		
		//This object needs a trigger collider of the configured kind.
		if (!configureFor2D){
			if (gameObject.GetComponent<Collider>() == null){
				if (logging) Debug.LogError("--- CounterTrigger [Start] : " + gameObject.name + " has no Collider. Aborting.");
				enabled = false;
			} else if (!gameObject.GetComponent<Collider>().isTrigger){
				if (logging) Debug.LogError("--- CounterTrigger [Start] : " + gameObject.name + " Collider component Is Trigger is false. Aborting.");
				enabled = false;
			}
		} else {
			if (gameObject.GetComponent<Collider2D>() == null){
				if (logging) Debug.LogError("--- CounterTrigger [Start] : " + gameObject.name + " has no Collider2D. Aborting.");
				enabled = false;
			} else if (!gameObject.GetComponent<Collider2D>().isTrigger){
				if (logging) Debug.LogError("--- CounterTrigger [Start] : " + gameObject.name + " Collider2D component Is Trigger is false. Aborting.");
				enabled = false;
			}
		}
		
		//If countOnActivate is true, but validCollider is filled out, warn of user error.
		if (countOnActivate && logging) Debug.LogWarning("--- CounterTrigger [Start] : " + gameObject.name + " is set to Count On Activate but has Valid Collider defined as well. Will ignore colliders.");
	}
		
	//Doesn't really make sense to have a target count of zero.
	if (targetCount < 1){
		// A target of zero or less could never be reached by an increasing count; for example 0
		// becomes 1.
		if (logging) Debug.LogWarning("--- CounterTrigger [Start] : " + gameObject.name + " Target Count is less than one. Resetting Target Count to 1");
		targetCount = 1;
	}
}

//--- OnTriggerEnter() ---//

void OnTriggerEnter(Collider c){
	
	//--- counterObject ---//
	
	Collider colliderTrigger = null;
	
	//Disabled by Start, or configured for 2D colliders?
	if (!enabled || configureFor2D) return;
	
	//Counting on activate only?
	if (countOnActivate) return;

	//Configure for a specific collider?
	if (validCollider != null)
		colliderTrigger = validCollider.GetComponent<Collider>();
		
	//Do nothing if a valid collider is configured and it is not the one that entered.
	if (gameObject.GetComponent<Collider>() != null && validCollider != null && colliderTrigger != null && colliderTrigger != c) return;
	//With no Valid Collider, only a capsule collider or character controller counts.
	if (validCollider == null && c.GetType() != typeof(CapsuleCollider) && c.GetType() != typeof(CharacterController)) return;

	// Counting uses equality, so the object is activated only once, on the exact hit that reaches
	// the target; later hits keep counting without effect.
	currentCount ++;
	//If the current count has reached the target count, activate the object.
	if (currentCount == targetCount && activateOnComplete != null) activateOnComplete.SetActive (true);
	
}

//--- OnTriggerEnter2D() ---//

void OnTriggerEnter2D(Collider2D c){
	
	//--- counterObject ---//
	
	Collider2D colliderTrigger = null;
	//Disabled by Start, or configured for 3D colliders?
	if (!enabled || !configureFor2D) return;
	
	//Counting on activate only?
	if (countOnActivate) return;

	//Configure for a specific collider?
	if (validCollider != null)
		colliderTrigger = validCollider.GetComponent<Collider2D>();
		
	//Do nothing if a valid collider is configured and it is not the one that entered.
	if (gameObject.GetComponent<Collider2D>() != null && validCollider != null && colliderTrigger != null && colliderTrigger != c) return;

	// Same rule as the 3D path: activation happens only when the count equals the target.
	currentCount ++;
	//If the current count has reached the target count, activate the object.
	if (currentCount == targetCount && activateOnComplete != null) activateOnComplete.SetActive (true);
	
}

}
