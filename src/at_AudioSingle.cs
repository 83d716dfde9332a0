using UnityEngine;

/// <summary>
/// Plays a single audio clip on an attached Audio Source component with optional startup and loop delays, upon activation of this component.
/// </summary>
[AddComponentMenu("Adventure Toolkit/Audio/Audio Single")]
[RequireComponent(typeof(AudioSource))]
public class at_AudioSingle : MonoBehaviour 
{
	#region VARIABLES
	// Logging
	private bool logging = false;
	
	// Inspector
	[Tooltip("Time in seconds from activation of this tool until audio play.")]
	public float startDelay;
	[Tooltip("If the Audio Source component Loop property is true, this value is the time in seconds between plays of the audio clip.")]
	public float loopDelay = 0f;
	[Tooltip("Optional maximum range of loop delay in seconds, to be chosen at random.")]
	public float maxLoopDelay = 0f;
	[Tooltip("Variation in pitch between loop audio plays, expressed as a percentage.")]
	public float pitchVariance = 0f;
	[Tooltip("If true, will deactivate this game object upon playing once and respect Start Delay and Pitch Variance upon re-activation. If false, will disable this component instead unless Audio Source Loop is true.")]
	public bool resetOnTrigger = false;
	
	// Internal
	private AudioSource thisAudio;
	private float birthTime;
	private float nextLoopTime;
	private float origPitch;
	private bool origLoop;
	private bool hasPlayed = false;
	#endregion
	
	void Awake ()
	{
        logging = Debug.isDebugBuild;
		// Time before the first play, measured from the birth time set in Start or OnEnable.
		nextLoopTime = startDelay;
		thisAudio = gameObject.GetComponent<AudioSource>();
		if (thisAudio != null)	
		{
			// Pitch variance is applied around this value, so repeated random changes never drift
			// away from the Inspector pitch.
			origPitch = thisAudio.pitch;
			// The Inspector loop setting is kept here because loop may be cleared below to let
			// loopDelay control repeats.
			origLoop = thisAudio.loop;
		}
	}
	
	void OnEnable ()
	{
		if (resetOnTrigger)	
		{
			ResetBirthTime();
			nextLoopTime = startDelay;
			hasPlayed = false;
		}
		if (thisAudio != null) 
		{
			if (startDelay > 0f)
			{
				thisAudio.Stop();
				hasPlayed = false;
			}
			else if (thisAudio.isPlaying)
			{
				if (thisAudio.clip != null) 
				{
					// Random.value*2-1 falls in -1..1, so pitchVariance 0.1 on pitch 1 gives a
					// pitch between 0.9 and 1.1.
					if (pitchVariance > 0f) thisAudio.pitch = origPitch + pitchVariance * ((Random.value*2) - 1);
					// Clip duration scales inversely with pitch: a 4 s clip at pitch 2 plays for 2
					// s.
					nextLoopTime += thisAudio.clip.length * (1/thisAudio.pitch);
				}
				hasPlayed = true;
			}
			// With a loop delay, the source must not loop by itself; Update replays it after each
			// gap.
			if (thisAudio.loop && (loopDelay > 0f || maxLoopDelay > 0f)) thisAudio.loop = false;
		}
	}
	
	void Start () 
	{
		if (thisAudio == null) 
		{
			if (logging) Debug.LogError ("--- AudioSingle [Start] : " + this.gameObject.name + " has no Audio Source component. Aborting.");
			this.enabled = false;
			return;
		}
		if (thisAudio.clip == null) 
		{
			if (logging) Debug.LogError ("--- AudioSingle [Start] : " + this.gameObject.name + " has no Audio Clip set on the Audio Source component. Aborting.");
			this.enabled = false;
			return;
		}
		if (startDelay > 0f) thisAudio.Stop();
		if (thisAudio.loop && (loopDelay > 0f || maxLoopDelay > 0f)) thisAudio.loop = false;
		ResetBirthTime();
	}
	
	private void ResetBirthTime()
	{
		// Used for adding time delays within the series
		birthTime = Time.timeSinceLevelLoad;
	}
	
	private float Now()
	{
		// Used for adding time delays within the series
		float now = Time.timeSinceLevelLoad - birthTime;
		if (now < 0f)
		{
			ResetBirthTime();
			now = 0f;
		}
		return now;
	}

	void Update ()
	{
		float now = Now();
		// Operate on a non-looping sound the one time it has played and finished
		if (hasPlayed && thisAudio != null && thisAudio.clip != null && now > startDelay + thisAudio.clip.length * (1/thisAudio.pitch)) 
		{
			if (resetOnTrigger) this.gameObject.SetActive(false);
			else
			{
				if (!origLoop) this.enabled = false;
				else hasPlayed = false;
			}
			return;
		}
		// Initial play of non-looping on a start delay, or a loop with no gap at all
		if (loopDelay == 0f && maxLoopDelay == 0f && (origLoop || (!origLoop && !hasPlayed)) && now > startDelay) 
		{
			DelayedPlay();
			return;
		}
		// Repeatedly play a looping sound
		else if ((loopDelay > 0f || maxLoopDelay > 0f) && now > nextLoopTime) 
		{
			// Gap is loopDelay plus a random extra up to maxLoopDelay; the clamp makes a
			// maxLoopDelay below loopDelay add nothing. With 2 and 5 the gap is 2 to 5 s.
			nextLoopTime = now + (loopDelay + (Random.value * (Mathf.Clamp(maxLoopDelay, loopDelay, maxLoopDelay) - loopDelay)));
			DelayedPlay();
			// The gap is counted from the end of the clip, not from its start.
			if (thisAudio != null && thisAudio.clip != null) nextLoopTime += thisAudio.clip.length * (1/thisAudio.pitch);
		}
	}
	
	private void DelayedPlay()
	{
		// If it is disabled or already playing, ignore the play request
		if (thisAudio.isPlaying || !thisAudio.enabled) return;
		// Operate with a pitch variance for each play
		if (pitchVariance > 0f) thisAudio.pitch = origPitch + pitchVariance * ((Random.value*2) - 1);
		// Play the sound
		thisAudio.Play();
		hasPlayed = true;
	}
}
