using UnityEngine;

/// <summary>
/// A tool to enable on a game object to send a mix clip request to a Music Manager object in the scene after an optional time delay upon activation of this component.
/// </summary>
[AddComponentMenu("Adventure Toolkit/Audio/Music Trigger")]
public class at_MusicTrigger : MonoBehaviour 
{
	#region VARIABLES
	// Logging
	private bool logging = false;
	
	// Inspector
	[Tooltip("The Audio Clip to play on the Music Manager. This will be mixed into any current music audio via cross fade, and if this is null, any current music will fade out. If this clip matches the current music audio, the trigger will be ignored rather than cross-fading into a duplicate clip. The Audio Clip must be in a folder named Resources to be available for loading at runtime.")]
	public AudioClip musicClip;
	[Tooltip("Time in seconds from activation of this tool until music mix begins.")]
	public float relayDelay = 0f;
	[Tooltip("If true, will deactivate this object upon music mix and repeat the mix upon re-activation. If false, will disable this component instead.")]
	public bool resetOnTrigger = false;
	
	// Internal
	private at_MusicManager musicManager;
	private float birthTime;
	#endregion
	
	void Awake() 
	{
        logging = Debug.isDebugBuild;
	}
	
	void OnEnable ()
	{
		// Only a resettable trigger restarts its delay on re-activation; otherwise the time set in
		// Start is kept.
		if (resetOnTrigger) ResetBirthTime();
	}

	void Start () 
	{
		// Uses the first Music Manager found; with none in the scene the component disables
		// itself.
		musicManager = FindObjectOfType(typeof(at_MusicManager)) as at_MusicManager;
		if (musicManager == null) 
		{
			if (logging) Debug.LogError("--- MusicTrigger [Start] : " + this.gameObject.name + " cannot find a valid music manager in scene. Aborting.");
			this.enabled = false;
		}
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
		// Fires on the first frame after relayDelay, then the trigger disables or deactivates
		// itself, so it fires once per activation.
		if (Now() > relayDelay) OnTrigger();
	}
	
	void OnTrigger()
	{
		// Send a mix clip to the Music Manager
		if (musicManager == null) { if (logging) Debug.LogWarning("--- MusicTrigger [OnTrigger] : " + this.gameObject.name + " music manager not found. Will ignore."); }
		else
		{
			// A null clip fades the current music out instead of mixing.
			if (musicClip == null) musicManager.FadeOut();
			else musicManager.MixClip(musicClip.name);
		}
		// Behavior upon mix
		if (resetOnTrigger) this.gameObject.SetActive(false);
		else this.enabled = false;
	}
}
