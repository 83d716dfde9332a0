using UnityEngine;

/// <summary>
/// Keeps this object facing Look At Target. Without turn speed it snaps to face the target on every
/// tick. With turn speed it turns toward the target by at most turnSpeed radians per second.
/// </summary>
[AddComponentMenu("Adventure Toolkit/Action/Aim Lock")]
public class at_AimLock : MonoBehaviour {

	/// <summary>
	/// The target object whose position will be the aim of this object at runtime.
	/// </summary>
	[Tooltip("The target object whose position will be the aim of this object at runtime.")]
	public GameObject lookAtTarget;

	/// <summary>
	/// The direction expressing upwards with respect to freedom of rotational movement on this aim lock.
	/// </summary>
	[Tooltip("The direction expressing upwards with respect to freedom of rotational movement on this aim lock.")]
	public Vector3 upVector = Vector3.up;

	/// <summary>
	/// If true, this object will rotate towards the Look At Target based on the Turn Speed. If false, the rotations will happen instantly.
	/// </summary>
	[Tooltip("If true, this object will rotate towards the Look At Target based on the Turn Speed. If false, the rotations will happen instantly.")]
	public bool useTurnSpeed;

	/// <summary>
	/// The rate at which this object will rotate towards the Look At Target, expressed as radians per second. This value is ignored if Use Turn Speed is false.
	/// </summary>
	[Tooltip("The rate at which this object will rotate towards the Look At Target, expressed as radians per second. This value is ignored if Use Turn Speed is false.")]
	public float turnSpeed;
	
	/// <summary>
	/// If true, this tool will update based on a fixed measure of time, used just prior to physics updates on Rigidbody objects. If false, this will be updated each frame, which is variable and can be slightly out of synch with physics.
	/// </summary>
	[Tooltip("If true, this tool will update based on a fixed measure of time, used just prior to physics updates on Rigidbody objects. If false, this will be updated each frame, which is variable and can be slightly out of synch with physics.")]
	public bool useFixedUpdate;

	private bool logging;

	private void Awake(){
		logging = Debug.isDebugBuild;
	}
	
	/// <summary>
	/// In instant mode, aims once here so the object already faces the target before the first
	/// update runs.
	/// </summary>
	private void Start(){
		if (lookAtTarget == null) {
			if (logging) Debug.LogError("--- AimLock [Start] : " + gameObject.name + " Look At Target is missing. Aborting.");
			enabled = false;
		} else {
			if (!useTurnSpeed){
				gameObject.transform.LookAt(lookAtTarget.transform, Vector3.Normalize(upVector));
			}
		}
		// A turn speed of zero or less could never rotate the object, so the component disables
		// itself rather than sit still.
		if (useTurnSpeed && turnSpeed <= 0f){
			if (logging) Debug.LogError("--- AimLock [Start] : " + gameObject.name + " Use Turn Speed is set to true, but Turn Speed is less than or equal to zero. Aborting.");
			enabled = false;			
		}
	}
	
	private void Update(){
		if(!useFixedUpdate) DoAim();
	}
	
	private void FixedUpdate () {
		if(useFixedUpdate) DoAim();
	}

	private void DoAim(){
		if (!useTurnSpeed){
			gameObject.transform.LookAt(lookAtTarget.transform, Vector3.Normalize(upVector));
			
		}else{
			if (turnSpeed > 0f) {
				// Angle allowed this tick. For example, 2 rad/s at 60 frames per second gives
				// about 0.033 rad per frame. Inside FixedUpdate, Unity returns the fixed timestep
				// here.
				float turnDelta = Time.deltaTime * turnSpeed;
				Vector3 targetForwardVect = lookAtTarget.transform.position - gameObject.transform.position;
				// A max magnitude delta of 0 keeps the length of the forward vector, so only its
				// direction turns toward the target.
				Vector3 newForwardVect = Vector3.RotateTowards(gameObject.transform.forward, targetForwardVect, turnDelta, 0f);
				gameObject.transform.rotation = Quaternion.LookRotation(newForwardVect, Vector3.Normalize(upVector));
				
			}
		}
	}
	
	private void OnDrawGizmos () {
		if (enabled){
			Vector3 aimPos;
			if (lookAtTarget == null) aimPos = gameObject.transform.position;
			else aimPos = lookAtTarget.transform.position;
			// Point one third of the way from this object to the target. With no target it is this
			// object's own position, so the line has zero length.
			Vector3 midPoint = Vector3.Lerp(gameObject.transform.position, aimPos, 0.33f);
			Vector3 upClamp = Vector3.Normalize(upVector);
			
			// Draw aim line from source object to a point representing 1/3 the distance to the target.
			Gizmos.DrawLine(gameObject.transform.position, midPoint);
			
			// Draw Look At Target indicator
			Gizmos.color = Color.gray;
			if (lookAtTarget == null) Gizmos.color = Color.red;
			// Marker one unit along the normalized up vector. It is grey with a target and red
			// without one.
			Gizmos.DrawWireSphere(gameObject.transform.position + upClamp, 0.1f);
			
		}
	}
	
}
