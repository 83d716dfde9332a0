/*
 * Drives one object through an ordered list of moves, each easing its world position, Euler
 * rotation and local scale toward a target object's transform after a delay and over a duration.
 * Awake records the starting pose, OnEnable restores it and rewinds to the first step, and Start
 * checks the list. Each Update or FixedUpdate call runs UpdateMove, which turns elapsed time into
 * eased progress. ChartCourse computes the full change from the current pose to the target, and
 * AdvanceMove applies only the part gained since the previous call. When the last step finishes,
 * an optional object is activated and this component or its GameObject is switched off.
 */
using UnityEngine;

[AddComponentMenu("Adventure Toolkit/Action/Mover Series")]
public class at_MoverSeries : MonoBehaviour
{
	//A structure to define the individual moves within the full sequence. Each move has independant and isolated values.
	[System.Serializable]
	public class SimpleMove
	{
		[Tooltip("Optional name for this move in the series. This will overwrite the generic 'Element' default label.")]
		public string moveLabel ;
		[Tooltip("The object whose transform represents the target position, rotation and scale of the move.")]
		public GameObject moveTarget = null ;
		[Tooltip("Time in seconds from activation of this part of the sequence until the move begins.")]
		public float moveDelay = 0f ;
		[Tooltip("The duration of the move in seconds.")]
		public float moveDuration = 0f ;
		[Tooltip("If true, the move will begin slowly.")]
		public bool easeOut = false ;
		[Tooltip("If true, the move will end slowly.")]
		public bool easeIn = false ;
		[Tooltip("If true, will rotate towards the target orientation in the shortest direction. If false, rotate by interpolating axis degree values even if that is longer.")]
		public bool useShortestRot = true ;
		[Tooltip("If true, will keep rotation locked at zero along the Z axis. This prevents roll in a camera move, for example.")]
		public bool zeroRotationZ = true ;
	}

	[Tooltip("The game object to move. If not defined, this game object will be moved.")]
	public GameObject moveObject = null ;
	[Tooltip("A list of moves to perform in sequence.")]
	public SimpleMove[] sequence = null ;
	[Tooltip("If true, will smooth out corners in the translation path for this sequence. Move Targets between the start and end of the sequence can be missed in this mode, as they only influence the path, rather than define positional targets.")]
	public bool smoothPath = false ;
	[Tooltip("If true, this tool will update based on a fixed measure of time, used just prior to physics updates on Rigidbody objects. If false, this will be updated each frame, which is variable and can be slightly out of sync with physics.")]
	public bool useFixedUpdate = false ;
	[Tooltip("Optional object to activate upon completion of this sequence.")]
	public GameObject activateOnComplete = null ;
	[Tooltip("If true, will deactivate this game object upon completion of the move series and replay the series upon re-activation.")]
	public bool resetOnComplete = false ;

	/// <summary>
	/// Level time at which the step clock last restarted; Now measures elapsed seconds from here.
	/// </summary>
	private float birthTime = 0f ;
	/// <summary>
	/// Start of the current step's motion on the Now clock; for later steps it is the end time of
	/// the previous step plus that step's delay.
	/// </summary>
	private float nextMoveTime = 0f ;
	/// <summary>
	/// Index into sequence; Update and FixedUpdate stop calling UpdateMove once it reaches
	/// sequence.Length.
	/// </summary>
	private int currentStep = 0 ;
	/// <summary>
	/// Full change from the pose at charting time to the target; AdvanceMove applies fractions of
	/// these three deltas.
	/// </summary>
	private Vector3 deltaPos = Vector3.zero ;
	private Vector3 deltaRotation = Vector3.zero ;
	private Vector3 deltaScale = Vector3.zero ;
	private float currentDuration = 0f ;
	/// <summary>
	/// Eased progress of the current step from 0 to 1; zero also marks a step not yet charted,
	/// which UpdateMove uses to call ChartCourse once.
	/// </summary>
	private float currentProgress = 0f ;
	/// <summary>
	/// Progress already applied to the transform, so each update adds only currentProgress minus
	/// lastProgress.
	/// </summary>
	private float lastProgress = 0f ;
	/// <summary>
	/// Pose captured in Awake and restored in OnEnable, so every replay starts from the same place.
	/// </summary>
	private Vector3 origPosition = Vector3.zero ;
	private Vector3 origRotation = Vector3.zero ;
	private Vector3 origScale = Vector3.zero ;

	//SYSTEM NOTIFICATIONS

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
		// OnEnable also runs before Start on the first activation, so the pose and timing are
		// reset on every activation, including the first.
		if (moveObject != null)
		{
			moveObject.transform.Translate(origPosition - moveObject.transform.position, Space.World) ;
			moveObject.transform.eulerAngles = origRotation ;
			moveObject.transform.localScale = origScale ;
		}
		currentStep = 0 ;
		currentProgress = 0f ;
		lastProgress = 0f ;
		if (sequence.Length > 0)
		{
			nextMoveTime = sequence[0].moveDelay ;
			currentDuration = sequence[0].moveDuration ;
		}
		ResetBirthTime () ;
	}

	void Start ()
	{
		if (sequence.Length > 0)
		{
			for (int i=0; i < sequence.Length; i++)
			{
				// A missing target disables the component, but the loop carries on, so every later
				// entry is still checked and logged.
				if (sequence[i].moveTarget == null)
				{
					if (logging) Debug.LogError("--- MoverSeries [Start] : " + this.gameObject.name + " Sequence " + sequence[i].moveLabel + " Move Target is missing. Aborting.") ;
					enabled = false ;
				}
				
				if (sequence[i].moveDuration < 0f)
				{
					if (logging) Debug.LogWarning("--- MoverSeries [Start] : " + this.gameObject.name + " Sequence " + sequence[i].moveLabel + " Move Duration value is negative. Will use a duration of zero.") ;
					sequence[i].moveDuration = 0f ;
				}
			}
			nextMoveTime = sequence[0].moveDelay ;
			currentDuration = sequence[0].moveDuration ;
		}
		else
		{
			if (logging) Debug.LogError("--- MoverSeries [Start] : " + this.gameObject.name + " Sequence is empty. Aborting.") ;
			enabled = false ;
		}
		ResetBirthTime () ;
	}

	private void ResetBirthTime ()
	{
		birthTime = Time.timeSinceLevelLoad ;
	}

	/// <summary>
	/// Elapsed seconds since birthTime; if level time has dropped below birthTime, as after a level
	/// load, the clock restarts at zero instead of going negative.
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
		if (!useFixedUpdate && currentStep < sequence.Length)
			UpdateMove() ;
	}

	void FixedUpdate ()
	{
		if (useFixedUpdate && currentStep < sequence.Length)
			UpdateMove() ;
	}

	private void UpdateMove ()
	{
		float now = Now() ;

		// Charts once, on the first update after the delay, from wherever the object is at that
		// moment.
		if (now > nextMoveTime && currentProgress == 0f)
		{
			ChartCourse(sequence[currentStep].moveTarget) ;
			currentDuration = sequence[currentStep].moveDuration ;
		}
		
		// With t the elapsed fraction, both ease flags give sin(pi*(t-0.5))/2+0.5, which is 0 at
		// t=0, 0.5 at t=0.5 and 1 at t=1 with slow ends; easeIn alone gives sin(pi*t/2), a fast
		// start and slow finish; easeOut alone gives 1-cos(pi*t/2), a slow start; with neither, t
		// is used directly.
		if (now > nextMoveTime && now <= nextMoveTime + currentDuration)
		{
			if (sequence[currentStep].easeOut && sequence[currentStep].easeIn)
				currentProgress = Mathf.Sin(Mathf.PI * ((now - nextMoveTime) / currentDuration - 0.5f)) / 2.0f + 0.5f ;
			else if (!sequence[currentStep].easeOut && sequence[currentStep].easeIn)
				currentProgress = Mathf.Sin(Mathf.PI * ((now - nextMoveTime) / currentDuration / 2.0f)) ;
			else if (sequence[currentStep].easeOut && !sequence[currentStep].easeIn)
				currentProgress = 1f - Mathf.Cos(Mathf.PI * ((now - nextMoveTime) / currentDuration / 2.0f)) ;
			else
				currentProgress = (now - nextMoveTime) / currentDuration ;
			
			// With smoothPath, every update re-charts toward a temporary target whose position
			// slides from this step's target to the next one by currentProgress, with rotation and
			// scale taken from this step's target. The last step is not smoothed.
			if (smoothPath && currentStep < sequence.Length - 1 && sequence[currentStep].moveTarget != null && sequence[currentStep + 1].moveTarget != null)
			{
				GameObject tempTarget = new GameObject() ;
				Vector3 pos = Vector3.Lerp(sequence[currentStep].moveTarget.transform.position, sequence[currentStep + 1].moveTarget.transform.position, currentProgress) ;
				// A new GameObject starts at the origin with no rotation, so translating it by pos
				// places it at pos.
				tempTarget.transform.Translate(pos) ;
				tempTarget.transform.Rotate(sequence[currentStep].moveTarget.transform.localEulerAngles) ;
				tempTarget.transform.localScale = sequence[currentStep].moveTarget.transform.localScale ;
				ChartCourse(tempTarget) ;
				Destroy(tempTarget) ;
			}
			
			// Progress 0.3 followed by 0.5 moves the object by 0.2 of the delta, so uneven frame
			// times still add up to the whole move.
			AdvanceMove(currentProgress - lastProgress) ;
			lastProgress = currentProgress ;
		}
		else if (now > nextMoveTime + currentDuration)
		{
			//If the penultimate frame did not land, force the final adjustment to ensure the move is properly aligned.
			if (sequence[currentStep].moveTarget != null)
			{
				// With a zero duration the window above never opens, so the step lands here and,
				// with lastProgress still zero, the whole delta is applied at once.
				if (moveObject.transform.position != sequence[currentStep].moveTarget.transform.position 
				    || moveObject.transform.eulerAngles != sequence[currentStep].moveTarget.transform.eulerAngles 
				    || moveObject.transform.localScale != sequence[currentStep].moveTarget.transform.localScale)
					AdvanceMove(1f - lastProgress) ;
			}
			
			//Step up to the next target in the move series.
			currentStep++ ;
			if (currentStep >= sequence.Length)
			{
				//Reached the end of the move list, so activate the optional activation GameObject and disable, or deactivate, based upon required behavior.
				if (activateOnComplete != null)
					activateOnComplete.SetActive(true) ;
				// With resetOnComplete the whole GameObject is deactivated, otherwise only this
				// component stops; either way a later OnEnable restores the start pose and replays
				// from step zero.
				if (resetOnComplete)
					this.gameObject.SetActive(false) ;
				else
					enabled = false ;
			}
			else
			{
				//Reset the move parameters to make a new trajectory for the object.
				ChartCourse(sequence[currentStep].moveTarget) ;
				// The next delay counts from the end of the previous step. This charting is
				// provisional: currentProgress is reset to zero, so UpdateMove charts again from
				// the pose at the moment the delay ends.
				nextMoveTime = now + sequence[currentStep].moveDelay ;
				currentDuration = sequence[currentStep].moveDuration ;
				currentProgress = 0f ;
				lastProgress = 0f ;
			}
		}
	}

	/// <summary>
	/// Sets the three deltas from moveObject's current pose to moveTarget's; a null target gives
	/// zero deltas, so later AdvanceMove calls leave the object still.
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
			if (sequence[currentStep].useShortestRot)
			{
				// Example on Unity's 0 to 360 Euler range: current y 350 and target 10 differ by
				// 340, so the current becomes -10 and the delta is +20; current 10 and target 350
				// turn the target into -10 and give a delta of -20.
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
			if (logging) Debug.LogWarning("--- MoverSeries [ChartCourse] : " + this.gameObject.name + " course requested to a missing or invalid target object. Will ignore.") ;
			deltaPos = Vector3.zero ;
			deltaRotation = Vector3.zero ;
			deltaScale = Vector3.zero ;
		}
	}

	/// <summary>
	/// Vector3.Lerp from zero clamps its factor to 0..1, so each step is progressDelta times the
	/// charted delta and a negative progressDelta moves nothing. Translation is in world space;
	/// rotation is about the object's local axes.
	/// </summary>
	private void AdvanceMove (float progressDelta)
	{
		Vector3 posStep = Vector3.Lerp(Vector3.zero, deltaPos, progressDelta) ;
		Vector3 rotStep = Vector3.Lerp(Vector3.zero, deltaRotation, progressDelta) ;
		Vector3 scaleStep = Vector3.Lerp(Vector3.zero, deltaScale, progressDelta) ;
		moveObject.transform.Translate(posStep, Space.World) ;
		moveObject.transform.Rotate(rotStep) ;
		moveObject.transform.localScale += scaleStep ;

		//If any angle has been requested to lock, make sure to reposition the object's rotation so that the object conforms to the restriction.
		if (sequence[currentStep].zeroRotationZ)
		{
			// Rotating by minus the current Z Euler angle about local Z removes roll and keeps X
			// and Y, because Unity applies the Euler Z rotation first.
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
			// Draws the path as a chain of lines from the start through each assigned target,
			// skipping null entries, and ends with a sphere at the last point.
			Vector3 sourceLoc = this.gameObject.transform.position ;
			if (moveObject != null && moveObject.transform != null)
				sourceLoc = moveObject.transform.position ;
			
			//Prevent errors from appearing in the editor at run-time.
			if (Time.timeSinceLevelLoad > 0f)
				sourceLoc = origPosition ;
			
			if (sequence != null && sequence.Length > 0)
			{
				foreach (SimpleMove move in sequence)
				{
					if (move != null && move.moveTarget != null)
					{
						Gizmos.DrawLine(sourceLoc, move.moveTarget.transform.position) ;
						sourceLoc = move.moveTarget.transform.position ;
					}
				}
			}

			Gizmos.color = Color.gray ;
			Gizmos.DrawWireSphere(sourceLoc, 0.2f) ;
		}
	}
}
