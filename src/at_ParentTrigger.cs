/*
 * Reparents one object under another, or detaches it from any parent when no parent object is set,
 * once a delay has passed. The delay is counted from Start or, when resetOnTrigger is on, from
 * each re-enable. Elapsed time comes from Now, which measures level time from a stored start
 * point. Update or FixedUpdate, chosen by one flag, polls Now and calls DoParent once the delay is
 * exceeded. DoParent then deactivates the whole object or disables only this component, so the
 * action happens once per activation.
 */
using UnityEngine;

[AddComponentMenu("Adventure Toolkit/Action/Parent Trigger")]

public class at_ParentTrigger : MonoBehaviour {

	[Tooltip("The object whose transform will be parented to, and potentially snapped to match, the Target Parent.")]
	public GameObject targetGO;
	[Tooltip("The object whose transform represents the target for parenting or snapping. If this is null, the Target GO will be un-parented.")]
	public GameObject targetParent;
	[Tooltip("Time in seconds from activation of this tool until parenting operation occurs.")]
	public float parentDelay;
	[Tooltip("If true, move the Target GO to match the position of the Target Parent. This is the same as teleporting the Target GO.")]
	public bool snapPosition;
	[Tooltip("If true, rotate the Target GO to match the orientation of the Target Parent.")]
	public bool snapRotation;
	[Tooltip("If true, this tool will update based on a fixed measure of time, used just prior to physics updates on Rigidbody objects. If false, this will be updated each frame, which is variable and can be slightly out of sync with physics.")]
	public bool useFixedUpdate;
	[Tooltip("If true, will deactivate this game object upon parenting and repeat the parenting upon re-activation. If false, will disable this component instead.")]
	public bool resetOnTrigger;
	
	/// <summary>
	/// Level time at which the delay countdown began; set in Start and, with resetOnTrigger, on
	/// every OnEnable.
	/// </summary>
	private float birthTime;
	private bool logging;
	
	void Awake(){
		logging = Debug.isDebugBuild;
	}
	
	void OnEnable(){
		// Only the reset mode restarts the countdown here, because that mode deactivates the
		// object after firing and re-runs the delay on reactivation.
		if(resetOnTrigger) ResetBirthTime();
	}
	
	void Start() {
		if (targetGO == null) {
			if (logging) Debug.LogError("--- ParentTrigger [Start] : " + gameObject.name + " Target GO is missing. Aborting.");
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
		// The delay test is strict: with parentDelay 0 the parenting happens on the first frame
		// whose elapsed time is above zero, not at exactly zero.
		if( useFixedUpdate || Now() <= parentDelay) return; 
		DoParent( );
	}
	
	void FixedUpdate () {
		if( !useFixedUpdate || Now() <= parentDelay) return; 
		DoParent( );
	}
	
	void DoParent() {
		if(targetParent != null) {
			targetGO.transform.parent = targetParent.transform;
			// Zero local position puts the object on the parent's origin; rotation is copied in
			// world space, so it ends up matching the parent's orientation.
			if(snapPosition) targetGO.transform.localPosition = Vector3.zero;
			if(snapRotation) targetGO.transform.rotation = targetParent.transform.rotation;
		}
		else targetGO.transform.parent = null;
		
		if(resetOnTrigger) gameObject.SetActive (false); 
		else enabled = false;
	}
	
	void OnDrawGizmos() {
		if(enabled && snapPosition) {
			Vector3 fromPosition;
			if(targetGO != null) fromPosition = targetGO.transform.position;
			else fromPosition = gameObject.transform.position;
			
			Vector3 targetPosition;
			if(targetParent != null) targetPosition = targetParent.transform.position;
			else targetPosition = gameObject.transform.position;
			
			Gizmos.DrawLine(fromPosition, targetPosition);
			Gizmos.color = Color.gray;
			
			// Red marks a missing reference; the sphere sits on the target parent, or on this
			// object when there is none.
			if(targetGO == null || targetParent == null) Gizmos.color = Color.red;
			Gizmos.DrawWireSphere(targetPosition, 0.33f);
		}
	}
}
