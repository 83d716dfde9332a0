/*
 * Moves one object to another object's world position, and optionally copies its rotation, after a
 * delay that restarts every time the component is enabled. Update or FixedUpdate, chosen by a
 * flag, polls Now and calls DoTeleport once elapsed time exceeds the delay. DoTeleport then
 * deactivates the object or disables the component, so the teleport happens once per activation.
 * Gizmos draw a line from the object to the destination, with the sphere turning red when either
 * reference is missing.
 */
using UnityEngine;

[AddComponentMenu("Adventure Toolkit/Action/Teleport Trigger")]

public class at_TeleportTrigger : MonoBehaviour {

	[Tooltip("The object to be teleported.")]
	public GameObject teleportObject;
	[Tooltip("The object whose transform represents the position and potentially the rotation for the teleport event.")]
	public GameObject teleportTargetObject;
	[Tooltip("Time in seconds from activation of this tool until the teleport event occurs.")]
	public float teleportDelay;
	[Tooltip("If true, the Teleport Object will not be rotated to match the orientation of the Teleport Target Object.")]
	public bool ignoreRotation;
	[Tooltip("If true, this tool will update based on a fixed measure of time, used just prior to physics updates on Rigidbody objects. If false, this will be updated each frame, which is variable and can be slightly out of sync with physics.")]
	public bool useFixedUpdate;
	[Tooltip("If true, will deactivate this game object upon teleport and repeat the teleport event upon re-activation. If false, will disable this component instead.")]
	public bool resetOnTrigger;
	
	private float birthTime;
	private bool logging;
	
	void Awake(){
		logging = Debug.isDebugBuild;
	}
	
	void OnEnable(){
		// The countdown restarts on every enable, whatever resetOnTrigger is set to.
		ResetBirthTime();
	}
	
	void Start() {
		if (teleportObject == null) {
			if (logging) Debug.LogError("--- TeleportTrigger [Start] : " + gameObject.name + " Teleport Object is missing. Aborting.");
			enabled = false;
		}
		if (teleportTargetObject == null) {
			if (logging) Debug.LogError("--- TeleportTrigger [Start] : " + gameObject.name + " Teleport Target Object is missing. Aborting.");
			enabled = false;
		}
		ResetBirthTime();
	}

	// Reset the time reference for the effect over time.
	void ResetBirthTime() {
		birthTime = Time.timeSinceLevelLoad; // Logical overall time
	}

	float Now() {
		float time = Time.timeSinceLevelLoad - birthTime;
		if(time < 0){ // Time dropped, likely level restart - Force reset!
			ResetBirthTime();
			time = 0;
		}
		return time;
	}
	
	void Update () {
		if( useFixedUpdate || Now() <= teleportDelay) return; 
		DoTeleport( );
	}
	
	void FixedUpdate () {
		if( !useFixedUpdate || Now() <= teleportDelay) return; 
		DoTeleport( );
	}
	
	void DoTeleport() {
		if(teleportObject != null && teleportTargetObject != null) {
			// Translating by the world-space difference lands the object exactly on the target;
			// from (1,0,0) to (4,2,0) the offset is (3,2,0).
			Vector3 difference = teleportTargetObject.transform.position - teleportObject.transform.position;
			teleportObject.transform.Translate(difference, Space.World);
			// Euler angles are copied in world space, so the result matches the target's
			// orientation regardless of either object's parent.
			if(!ignoreRotation) teleportObject.transform.eulerAngles = teleportTargetObject.transform.eulerAngles;
		}
		
		if(resetOnTrigger) gameObject.SetActive (false); 
		else enabled = false;
	}
	
	void OnDrawGizmos() {
		// Gizmos show only while the component is enabled, so they vanish after the teleport or
		// after Start disables it.
		if(enabled) {
			Vector3 fromPosition;
			if(teleportObject != null) fromPosition = teleportObject.transform.position;
			else fromPosition = gameObject.transform.position;
			
			Vector3 targetPosition;
			if(teleportTargetObject != null) targetPosition = teleportTargetObject.transform.position;
			else targetPosition = gameObject.transform.position;
			
			Gizmos.DrawLine(fromPosition, targetPosition);
			Gizmos.color = Color.gray;
			
			if(teleportObject == null || teleportTargetObject == null) Gizmos.color = Color.red;
			Gizmos.DrawWireSphere(targetPosition, 0.33f);
		}
	}
}
