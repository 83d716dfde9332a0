/*
 * Moves one object from its current pose toward a single target's world position, Euler rotation
 * and local scale after a delay, with optional easing at either end. Awake captures the starting
 * pose, and OnEnable restores it unless the move is continuous. UpdateMove turns elapsed time into
 * eased progress, ChartCourse computes the full delta, and AdvanceMove applies the part gained
 * since the previous call. In continuous mode the cycle restarts after each completion and the
 * same delta is added again, so the object keeps travelling.
 */
using UnityEngine;

[AddComponentMenu("Adventure Toolkit/Action/Mover Single")]
public class at_MoverSingle : MonoBehaviour
{
	[Tooltip("The game object to move. If not defined, this game object will be moved.")]
	public GameObject moveObject = null ;
	[Tooltip("The object whose transform represents the target position, rotation and scale of the move.")]
	public GameObject moveTarget = null ;
	[Tooltip("Time in seconds from activation of this tool until the move begins.")]
	public float moveDelay = 0f ;
	[Tooltip("The duration of the move in seconds.")]
	public float moveDuration = 0f ;
	[Tooltip("If true, the move will begin slowly.")]
	public bool easeOut = false ;
	[Tooltip("If true, the move will end slowly.")]
	public bool easeIn = false ;
	[Tooltip("If true, will rotate towards the target orientation in the shortest direction. If false, rotate by interpolating axis degree values even if that is longer.")]
	public bool shortestRotation = false ;
	[Tooltip("If true, will keep rotation locked at zero along the Z axis. This prevents roll in a camera move, for example.")]
	public bool zeroRotationZ = false ;
	[Tooltip("If true, will repeat the move cycle, including delay, and will accumulate all transforms.")]
	public bool continuousMove = false ;
	[Tooltip("If true, this tool will update based on a fixed measure of time, used just prior to physics updates on Rigidbody objects. If false, this will be updated each frame, which is variable and can be slightly out of sync with physics.")]
	public bool useFixedUpdate = false ;
	[Tooltip("If true, will deactivate this game object upon completion of the move and replay the move upon re-activation.")]
	public bool resetOnComplete = false ;

	/// <summary>
	/// Level time at which the cycle clock last restarted; Now returns elapsed seconds from here.
	/// </summary>
	private float birthTime = 0f ;
	private Vector3 deltaPos = Vector3.zero ;
	private Vector3 deltaRotation = Vector3.zero ;
	private Vector3 deltaScale = Vector3.zero ;
	private Vector3 origPosition = Vector3.zero ;
	private Vector3 origRotation = Vector3.zero ;
	private Vector3 origScale = Vector3.zero ;
	/// <summary>
	/// Eased progress from 0 to 1; zero means the course has not been charted for this cycle.
	/// Continuous mode never sets it back to zero, so the delta from the first charting is reused
	/// in every cycle.
	/// </summary>
	private float moveProgress = 0f ;
	/// <summary>
	/// Progress already applied, so each update adds only the difference.
	/// </summary>
	private float lastProgress = 0f ;

	private bool logging = false ;

	void Awake ()
	{
		logging = Debug.isDebugBuild ;
		if (moveObject == null)
			moveObject = this.gameObject ;
		origPosition = moveObject.transform.position ;
		origRotation = moveObject.transform.eulerAngles ;
		origScale = moveObject.transform.localScale ;
	}

	void OnEnable ()
	{
		// A continuous move keeps its accumulated pose when re-enabled; otherwise the pose from
		// Awake is restored and the course will be charted again.
		if (!continuousMove)
		{
			moveObject.transform.Translate(origPosition - moveObject.transform.position, Space.World) ;
			moveObject.transform.eulerAngles = origRotation ;
			moveObject.transform.localScale = origScale ;
			moveProgress = 0f ;
		}
		lastProgress = 0f ;
		ResetBirthTime() ;
	}

	void Start ()
	{
		// A missing target disables the component, but the duration check below still runs.
		if (moveTarget == null)
		{
			if (logging) Debug.LogError("--- MoverSingle [Start] : " + this.gameObject.name + " Move Target is missing. Aborting.") ;
			enabled = false ;
		}
		if (moveDuration < 0f)
		{
			if (logging) Debug.LogWarning("--- MoverSingle [Start] : " + this.gameObject.name + " Move Duration value is negative. Will use a duration of zero.") ;
			moveDuration = 0f ;
		}
		ResetBirthTime() ;
	}

	private void ResetBirthTime ()
	{
		birthTime = Time.timeSinceLevelLoad ;
	}

	/// <summary>
	/// Elapsed seconds since birthTime, restarted at zero if level time has dropped below it.
	/// </summary>
	private float Now ()
	{
		float now = Time.timeSinceLevelLoad - birthTime ;
		if (now < 0f)
		{
			ResetBirthTime() ;
			now = 0f ;
		}
		
		return now ;
	}

	void Update ()
	{
		if (!useFixedUpdate)
			UpdateMove() ;
	}

	void FixedUpdate ()
	{
		if (useFixedUpdate)
			UpdateMove() ;
	}

	private void UpdateMove ()
	{
		float now = Now() ;
		
		// Charts once, after the delay, from the pose at that moment.
		if (now > moveDelay && moveProgress == 0f)
			ChartCourse(moveTarget) ;
		
		// The easing matches the series mover. For example, with easeIn alone at t=0.5, sin(pi/4)
		// is about 0.71, so most of the distance is covered in the first half of the duration.
		if (now > moveDelay && now <= moveDelay + moveDuration)
		{
			if (easeOut && easeIn)
				moveProgress = Mathf.Sin(Mathf.PI * ((now - moveDelay) / moveDuration - 0.5f)) / 2.0f + 0.5f ;
			else if (!easeOut && easeIn)
				moveProgress = Mathf.Sin(Mathf.PI * ((now - moveDelay) / moveDuration / 2.0f)) ;
			else if (easeOut && !easeIn)
				moveProgress = 1.0f - Mathf.Cos(Mathf.PI * ((now - moveDelay) / moveDuration / 2.0f)) ;
			else
				moveProgress = (now - moveDelay) / moveDuration ;

			AdvanceMove(moveProgress - lastProgress) ;
			lastProgress = moveProgress ;
		}
		else if (now > moveDelay + moveDuration)
		{
			//If the penultimate frame did not land, force the final adjustment to ensure the move is properly aligned.
			if (moveTarget != null)
			{
				// A zero duration skips the window above, so the whole delta is applied here in
				// one call. In continuous mode the object has passed the target after the first
				// cycle, so this branch adds the remainder of each cycle.
				if (moveObject.transform.position != moveTarget.transform.position 
				    || moveObject.transform.eulerAngles != moveTarget.transform.eulerAngles 
				    || moveObject.transform.localScale != moveTarget.transform.localScale)
					AdvanceMove(1f - lastProgress) ;
			}
			
			//Loop the move if continuous, else disable move and optionally deactivate this game object.
			if (continuousMove)
			{
				// Restarting the clock repeats the delay as well. lastProgress is cleared but
				// moveProgress is not, so no new course is charted.
				lastProgress = 0f ;
				ResetBirthTime() ;
			}
			else
			{
				if (!resetOnComplete)
					enabled = false ;
			}
			// This runs whether or not the move is continuous; the next activation runs OnEnable,
			// which restarts the timing.
			if (resetOnComplete)
				this.gameObject.SetActive(false) ;
		}
	}

	/// <summary>
	/// Sets the deltas from moveObject's current pose to the target's, and a null target gives zero
	/// deltas. The parameter hides the field of the same name.
	/// </summary>
	private void ChartCourse (GameObject moveTarget)
	{
		Vector3 mPos = moveObject.transform.position ;
		Vector3 mRot = moveObject.transform.eulerAngles ;
		Vector3 mScale = moveObject.transform.localScale ;

		if (moveTarget != null && moveTarget.transform != null)
		{
			Vector3 tPos = moveTarget.transform.position ;
			Vector3 tRot = moveTarget.transform.eulerAngles ;
			Vector3 tScale = moveTarget.transform.localScale ;

			//Select shortest rotation path by redefining angle variables where needed.
			if (shortestRotation)
			{
				// Example: current x 350 and target 10 differ by 340, so the current becomes -10
				// and the rotation delta is +20 instead of -340.
				if (Mathf.Abs(mRot.x - tRot.x) > 180f)
				{
					if (mRot.x > 180)
						mRot.x = mRot.x - 360 ;
					else
						tRot.x = tRot.x - 360 ;
				}
				if (Mathf.Abs(mRot.y - tRot.y) > 180f)
				{
					if (mRot.y > 180)
						mRot.y = mRot.y - 360 ;
					else
						tRot.y = tRot.y - 360 ;
				}
				if (Mathf.Abs(mRot.z - tRot.z) > 180f)
				{
					if (mRot.z > 180)
						mRot.z = mRot.z - 360 ;
					else
						tRot.z = tRot.z - 360 ;
				}
			}

			//Calculate the delta for this course.
			deltaPos = tPos - mPos ;
			deltaRotation = tRot - mRot ;
			deltaScale = tScale - mScale ;
		}
		else
		{
			if (logging) Debug.LogWarning("--- MoverSingle [ChartCourse] : " + this.gameObject.name + " course requested to a missing or invalid target object. Will ignore.") ;
			deltaPos = Vector3.zero ;
			deltaRotation = Vector3.zero ;
			deltaScale = Vector3.zero ;
		}
	}

	/// <summary>
	/// Vector3.Lerp from zero clamps progressDelta to 0..1 and scales each charted delta by it.
	/// Translation is in world space and rotation is about local axes.
	/// </summary>
	private void AdvanceMove (float progressDelta)
	{
		Vector3 posStep = Vector3.Lerp(Vector3.zero, deltaPos, progressDelta) ;
		Vector3 rotStep = Vector3.Lerp(Vector3.zero, deltaRotation, progressDelta) ;
		Vector3 scaleStep = Vector3.Lerp(Vector3.zero, deltaScale, progressDelta) ;
		moveObject.transform.Translate(posStep, Space.World) ;
		moveObject.transform.Rotate(rotStep) ;
		moveObject.transform.localScale += scaleStep ;

		//If locking rotation around Z (for example, preventing roll in a camera move), make sure to reposition the object's rotation.
		if (zeroRotationZ)
		{
			// Rotating by minus the Z Euler angle about local Z removes roll, because Unity
			// applies the Euler Z rotation first.
			Vector3 fixedRot = moveObject.transform.eulerAngles ;
			fixedRot.x = 0f ;
			fixedRot.y = 0f ;
			fixedRot.z = fixedRot.z * -1f ;
			moveObject.transform.Rotate(fixedRot) ;
		}
	}

	//Displays transition vectors in editor only.
	void OnDrawGizmos ()
	{
		if (this.enabled)
		{
			// Parsed as (continuousMove and a non-zero delta) or no target, so a missing target
			// always takes this branch and draws only the delta.
			if (continuousMove && deltaPos != Vector3.zero || moveTarget == null)
			{
				//Uses the individual delta movements to show moves that have no mandated target.
				if (moveObject != null && moveObject.transform != null)
					Gizmos.DrawLine(moveObject.transform.position, moveObject.transform.position + deltaPos) ;
				else
					Gizmos.DrawLine(this.gameObject.transform.position, this.gameObject.transform.position + deltaPos) ;
				Gizmos.color = Color.gray ;
				if (moveObject != null)
					Gizmos.DrawWireSphere(moveObject.transform.position + deltaPos, 0.2f) ;
			}
			else
			{
				//Generic display regardelss of movement specifics, as long as a target object is assigned.
				if (moveObject != null && moveObject.transform != null)
					Gizmos.DrawLine(moveObject.transform.position, moveTarget.transform.position) ;
				else
					Gizmos.DrawLine(this.gameObject.transform.position, moveTarget.transform.position) ;				
				Gizmos.color = Color.gray ;
				Gizmos.DrawWireSphere(moveTarget.transform.position, 0.2f) ;
			}
		}
	}
}
