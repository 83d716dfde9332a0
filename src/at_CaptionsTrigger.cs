/*
 * Sends its Caption array to the scene's captions manager once captionsDelay seconds have passed
 * since Start, or since each re-activation when resetOnTrigger is set. Before that it can
 * overwrite each caption's duration with an estimate based on text length. After sending, it
 * either deactivates its object so it fires again on the next activation, or disables itself.
 */
using UnityEngine;

[AddComponentMenu("Adventure Toolkit/Cinematic/Captions Trigger")]
public class at_CaptionsTrigger : MonoBehaviour
{
	// ------------------------------------------------------------------------
	// VARIABLES
	// ------------------------------------------------------------------------
	
	[Tooltip ("The screen captions to send to the captions manager for display.")]
	public at_CaptionsManager.Caption [] captions;
	
	[Tooltip ("Time in seconds from activation of this tool until the captions are sent to the captions manager.")]
	public float captionsDelay;
	
	[Tooltip ("If this is true, Caption Durations will be automatically calculated at runtime, as an approximation based on the length of the Caption Text. If false, Caption Duration will be used as configured.")]
	public bool useAutoDurations;
	
	[Tooltip ("If true, will deactivate upon trigger and respect CaptionsDelay upon re-activation.")]
	public bool resetOnTrigger;
	
	/// <summary>
	/// Found once in Start as the first manager that FindObjectOfType returns.
	/// </summary>
	private at_CaptionsManager captionsManager;
	
	private float birthTime;
	
	bool logging;


	// ------------------------------------------------------------------------
	// Awake loop. Define logging.
	// ------------------------------------------------------------------------
	
	void Awake ()
	{
		logging = Debug.isDebugBuild;
	}
	
	
	// ------------------------------------------------------------------------
	// OnEnable loop. Reset birth time. Auto calculate durations if required.
	// ------------------------------------------------------------------------
	
	void OnEnable ()
	{
		// With resetOnTrigger the delay counts again from each activation; otherwise the old start
		// is kept, so a component re-enabled after firing sends again on its next Update.
		if (resetOnTrigger) ResetBirthTime ();

		if (useAutoDurations)
		{
			// 0.05 s per character plus 0.5 s: 40 characters give 2.5 s. Caption is a class, so
			// the values are written into this array's own objects, which the manager receives by
			// reference.
			foreach (at_CaptionsManager.Caption caption in captions) caption.captionDuration = caption.captionText.Length * 0.05f + 0.5f;
		}
	}
	
	
	// ------------------------------------------------------------------------
	// Start loop. Check that data is not invalid.
	// ------------------------------------------------------------------------
	
	void Start ()
	{
		// Both checks run, so both errors can be logged; either one disables the component before
		// Update runs.
		captionsManager = FindObjectOfType (typeof (at_CaptionsManager)) as at_CaptionsManager;
		if (captionsManager == null)
		{
			if (logging) Debug.LogError ("--- CaptionTrigger [Start] : " + gameObject.name + " cannot find a valid Captions Manager in scene. Aborting.");
			enabled = false;
		}
		
		if (captions == null || captions.Length == 0)
		{
			if (logging) Debug.LogError ("--- CaptionTrigger [Start] : " + gameObject.name + " Captions array is empty. Aborting.");
			enabled = false;
		}
		
		// On first activation the delay counts from here, after OnEnable has already run.
		ResetBirthTime ();
	}
	
	
	// ------------------------------------------------------------------------
	// ResetBirthTime method.
	// ------------------------------------------------------------------------
	
	void ResetBirthTime ()
	{
		birthTime = Time.timeSinceLevelLoad;
	}
	
	
	// ------------------------------------------------------------------------
	// Now method. Is called anytime the current time is required.
	// ------------------------------------------------------------------------
	
	float Now ()
	{
		float now = Time.timeSinceLevelLoad - birthTime;
		// Time.timeSinceLevelLoad restarts on scene load; a negative difference restarts the clock
		// at zero.
		if (now < 0f)
		{
			ResetBirthTime ();
			now = 0f;
		}
		return now;
	}
	
	
	// ------------------------------------------------------------------------
	// Update loop. Run OnTrigger method anytime after CaptionDelay has elapsed.
	// ------------------------------------------------------------------------
	
	void Update ()
	{
		// Strictly greater, so a delay of 0 fires on the first Update once any time has elapsed.
		if (Now () > captionsDelay) OnTrigger ();
	}
	
	
	// ------------------------------------------------------------------------
	// OnTrigger method.
	// ------------------------------------------------------------------------
	
	void OnTrigger ()
	{
		// LoadCaptionSeries replaces whatever series the manager is playing.
		if (captionsManager != null) captionsManager.LoadCaptionSeries (captions);
		
		if (resetOnTrigger) gameObject.SetActive (false);
		else enabled = false;
	}
}
