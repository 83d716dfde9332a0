using UnityEngine;

/// <summary>
/// Plays the steps of animSeries in order on targetGO's Animation component. Each step's clip
/// repeats loops extra times. An optional start delay applies, with defaultIdle shown while waiting
/// and after the series ends.
/// </summary>
[AddComponentMenu("Adventure Toolkit/Action/Animation Series")]
public class at_AnimationSeries : MonoBehaviour {

	/// <summary>
	/// The object whose Animation component will drive this animation sequence.
	/// </summary>
	[Tooltip("The object whose Animation component will drive this animation sequence.")]
	public GameObject targetGO;

	/// <summary>
	/// The list of steps in this animation sequence.
	/// </summary>
	[Tooltip("The list of steps in this animation sequence.")]
	public AnimStep[] animSeries;

	/// <summary>
	/// Optional looping animation clip to blend to and from during delays and after the sequence is complete.
	/// </summary>
	[Tooltip("Optional looping animation clip to blend to and from during delays and after the sequence is complete.")]
	public AnimationClip defaultIdle;

	/// <summary>
	/// Time in seconds from activation of this tool until the sequence starts.
	/// </summary>
	[Tooltip("Time in seconds from activation of this tool until the sequence starts.")]
	public float startDelay;

	/// <summary>
	/// An optional Start Delay defining an upper limit, a range to choose from randomly.
	/// </summary>
	[Tooltip("An optional Start Delay defining an upper limit, a range to choose from randomly.")]
	public float maxStartDelay;

	/// <summary>
	/// If true, will repeat the animation sequence once it has completed.
	/// </summary>
	[Tooltip("If true, will repeat the animation sequence once it has completed.")]
	public bool continuousLoop;

	/// <summary>
	/// Optional object to activate upon completion of the animation sequence.
	/// </summary>
	[Tooltip("Optional object to activate upon completion of the animation sequence.")]
	public GameObject activateOnComplete;

	/// <summary>
	/// If true, will deactivate this game object upon completion of the series. If false, this component will be disabled instead. However, if Continuous Loop is true, this control will be ignored.
	/// </summary>
	[Tooltip("If true, will deactivate this game object upon completion of the series. If false, this component will be disabled instead. However, if Continuous Loop is true, this control will be ignored.")]
	public bool resetOnComplete;
	
	/// <summary>
	/// If true, this tool will update based on a fixed measure of time, used just prior to physics updates on Rigidbody objects. If false, this will be updated each frame, which is variable and can be slightly out of sync with physics.
	/// </summary>
	[Tooltip("If true, this tool will update based on a fixed measure of time, used just prior to physics updates on Rigidbody objects. If false, this will be updated each frame, which is variable and can be slightly out of sync with physics.")]
	public bool useFixedUpdate;

	private float birthTime;
	private float nextAnimTime;
	private int currentStep;
	private int currentPlay;
	private Animation targetAnimationComponent;
	private bool logging;

	// Serializable classes seem to require inheriting from Object in order to prevent [Script] Instance wizard from appearing in inspector view. So, don't inherit from MonoBehavior!
	[System.Serializable]
	public class AnimStep {
		
		/// <summary>
		/// Optional name of this animation step. This will overwrite the generic 'Element' default label.
		/// </summary>
		[Tooltip("Optional name of this animation step. This will overwrite the generic 'Element' default label.")]
		public string stepLabel;
		
		/// <summary>
		/// The animation clip to use during this animation step.
		/// </summary>
		[Tooltip("The animation clip to use during this animation step.")]
		public AnimationClip animClip;
		
		/// <summary>
		/// If true, will switch to the next animation step abruptly. If false, will cross fade in transition to the next animation step.
		/// </summary>
		[Tooltip("If true, will switch to the next animation step abruptly. If false, will cross fade in transition to the next animation step.")]
		public bool noBlend;
		
		/// <summary>
		/// The number of times to repeat the animation clip.
		/// </summary>
		[Tooltip("The number of times to repeat the animation clip.")]
		public int loops;
		
		/// <summary>
		/// Optional object to activate upon start of this animation step.
		/// </summary>
		[Tooltip("Optional object to activate upon start of this animation step.")]
		public GameObject activateOnStep;
		
	}

	private void Awake(){
		logging = Debug.isDebugBuild;
	}
	
	private void OnEnable(){
		// currentStep is -1 after OnDisable and after SetDelay. In that state, enabling restarts
		// the clock, picks a new start delay and returns the target to the idle clip.
		if (currentStep == -1){
			ResetBirthTime();
			// When maxStartDelay is above startDelay, the clamp yields maxStartDelay. The delay is
			// then startDelay plus a random share of the range up to maxStartDelay; for example, 1
			// and 3 give a value between 1 and 3.
			if (maxStartDelay <= startDelay) nextAnimTime = startDelay;
			else nextAnimTime = startDelay + Random.value * (Mathf.Clamp(maxStartDelay,startDelay,maxStartDelay) - startDelay);
			if (targetGO != null) targetAnimationComponent = targetGO.GetComponent<Animation>();
			if (defaultIdle != null && targetGO != null && targetAnimationComponent != null) targetAnimationComponent.CrossFade(defaultIdle.name);
		}
	}
	
	private void OnDisable(){
		currentStep = -1;
	}
	
	/// <summary>
	/// Start runs once, after the first OnEnable. A missing target, Animation component or step
	/// clip disables the component.
	/// </summary>
	private void Start(){
		if (targetGO != null) targetAnimationComponent = targetGO.GetComponent<Animation>();
		if (targetGO == null || targetAnimationComponent == null) {
			if (logging) Debug.LogError("--- AnimationSeries [Start] : " + gameObject.name + " Target Go is missing or requires an Animation component to valid. Aborting.");
			enabled = false;
		}
		
		if (startDelay < 0f || maxStartDelay < 0f){
			if (logging) Debug.LogWarning("--- AnimationSeries [Start] : " + gameObject.name + " is configured with negative Start Delay values. Will ignore.");
		}
		
		for (int i = 0; i < animSeries.Length; i ++){
			if (animSeries[i].animClip == null) {
				if (logging) Debug.LogError("--- AnimationSeries [Start] : " + gameObject.name + " Step " + animSeries[i].stepLabel + " Anim Clip is missing. Aborting.");
				enabled = false;
			}
			if (animSeries[i].loops < 0){
				if (logging) Debug.LogWarning("--- AnimationSeries [Start] : " + gameObject.name + " Step " + animSeries[i].stepLabel + " Loops is negative. Will ignore.");
			}
		}
		
		if (enabled){
			ResetBirthTime();
			SetDelay();
		}
	}
	
	private void ResetBirthTime(){
		birthTime = Time.timeSinceLevelLoad;
	}
	
	/// <summary>
	/// Seconds since birthTime. If the level clock falls behind birthTime, the clock restarts at
	/// zero so pending changes still fire.
	/// </summary>
	private float Now(){
		float dt = Time.timeSinceLevelLoad - birthTime;
		if (dt < 0f) {
			ResetBirthTime(); // Game paused - start over to make sure events re-trigger
			dt = 0f;
		}
		return dt;
	}
	
	private void Update(){
		if(!useFixedUpdate) UpdateSeries();
	}
	
	private void FixedUpdate () {
		if(useFixedUpdate) UpdateSeries();
	}
	
	private void UpdateSeries() {
		// The Animation component is fetched again on each tick, so the current one on targetGO is
		// always used.
		if (targetGO != null)targetAnimationComponent = targetGO.GetComponent<Animation>();
		float dt = Now();
		
		// currentPlay counts the replays left for the current step. With loops = 2, the clip plays
		// three times before the next step.
		if (dt >= nextAnimTime){ // Time to change the animation
		
			if (currentPlay > 0) currentPlay --; // Replay this step
			else{
			
				currentStep ++; // Got to repeat count specified for this step. Move on to next step in series.
				
				// Past the last step, activateOnComplete is set active even when looping.
				if (currentStep >= animSeries.Length){ // End of series
					if (activateOnComplete != null) activateOnComplete.SetActive(true);
					// Restarts the series. SetDelay leaves currentStep at -1, so nothing plays
					// this tick and the next due tick advances to step 0.
					if (continuousLoop) SetDelay();
					else{
						if (defaultIdle != null) targetAnimationComponent.CrossFade(defaultIdle.name);
						// Deactivating the object also triggers OnDisable, which marks the series
						// for a full restart when it is enabled again.
						if (resetOnComplete) gameObject.SetActive(false);
						else enabled = false;
						return;
					}
				}
				
				// After SetDelay, currentStep is -1 here, and currentPlay keeps the value SetDelay
				// gave it.
				if (currentStep > -1) currentPlay = animSeries[currentStep].loops;
				
			}
			
			if (currentStep > -1 && currentStep < animSeries.Length){
				DoPlayAnim(currentStep);
				if (animSeries[currentStep].activateOnStep != null) animSeries[currentStep].activateOnStep.SetActive(true);
				// The next change is due one clip length from now on the birthTime clock, so each
				// play lasts exactly its clip.
				nextAnimTime = dt + animSeries[currentStep].animClip.length;
			}
		}		
	}
	
	/// <summary>
	/// Switches at once when the step has noBlend, otherwise cross fades. Out-of-range steps are
	/// only logged.
	/// </summary>
	private void DoPlayAnim(int animStep){
		if (targetGO != null)targetAnimationComponent = targetGO.GetComponent<Animation>();
		
		if (animStep < 0 || animStep >= animSeries.Length){
			if (logging) Debug.LogWarning("--- AnimationSeries [DoPlayAnim] : " + gameObject.name + " requested Step " + animStep + " is out of range. Will ignore.");
			
		}else{
			if (animSeries[currentStep].noBlend) targetAnimationComponent.Play(animSeries[currentStep].animClip.name);
			else targetAnimationComponent.CrossFade(animSeries[currentStep].animClip.name);
		}
	}
	
	/// <summary>
	/// Schedules the start of a pass. currentStep is set to -1 with no replays left, so the next
	/// due tick moves to step 0.
	/// </summary>
	private void SetDelay(){
		if (targetGO != null)targetAnimationComponent = targetGO.GetComponent<Animation>();
		currentPlay = 0;
		float dt = Time.timeSinceLevelLoad - birthTime;
		
		// With a positive start delay, the idle clip plays during the wait. Otherwise step 0
		// starts immediately.
		if (startDelay > 0f) {
			if (maxStartDelay <= startDelay) nextAnimTime = dt + startDelay;
			else nextAnimTime = dt + startDelay + Random.value * (Mathf.Clamp(maxStartDelay,startDelay,maxStartDelay) - startDelay);
			if (defaultIdle != null) targetAnimationComponent.CrossFade(defaultIdle.name);

		}else{//backwards-compatibility no start delay defined
			nextAnimTime = dt;
		}
		
		currentStep = -1;
		
	}

}
