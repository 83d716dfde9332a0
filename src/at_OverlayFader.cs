/*
 * Draws a full-screen texture over the game and fades its alpha on a timeline measured from
 * activation: fade up, hold, then fade down. OnGUI works out the stage from Now() on every pass
 * and draws the image with the matching alpha. When the fade down ends, it either sets a flag for
 * Update to deactivate the object on the next frame, and OnEnable then restarts the timeline on
 * re-activation, or it disables the component.
 */
using UnityEngine;

[AddComponentMenu("Adventure Toolkit/Cinematic/Overlay Fader")]
public class at_OverlayFader : MonoBehaviour
{
	// ------------------------------------------------------------------------
	// VARIABLES
	// ------------------------------------------------------------------------

	[Tooltip ("The texture swatch or image to display over the entire screen.")]
	public Texture overlayImage;
	
	[Tooltip ("The layer order of this fader. The larger the number, the more behind the layer is configured to display the overlay.")]
	public int overlayDepth;

	[Tooltip ("If true, will fade this Overlay Image up from clear.")]
	public bool overlayFadeUp;
	
	[Tooltip ("Time in seconds from activation of this tool until fade up begins.")]
	public float fadeUpStart;
	
	[Tooltip ("The duration of the fade up in seconds.")]
	public float fadeUpDuration;
	
	[Tooltip ("Optional rate of fade up over time. If not defined, will interpolate linearly.")]
	public AnimationCurve fadeUpInterpolation;

	[Tooltip ("If true, will fade this Overlay image down to clear.")]
	public bool overlayFadeDown;
	
	[Tooltip ("Time in seconds from the end of the fade up until fade down begins. The Fade Up Start and Fade Up Duration time values will be respected even if Overlay Fade Up is false.")]
	public float fadeDownStart;
	
	[Tooltip ("The duration of the fade down in seconds.")]
	public float fadeDownDuration;
	
	[Tooltip ("Optional rate of fade down over time. If not defined, will interpolate linearly.")]
	public AnimationCurve fadeDownInterpolation;
	
	[Tooltip ("If true, will respect all fade timing upon reactivation of this tool. If false, this tool will be disabled upon completion of all fades.")]
	public bool resetOnComplete;

	/// <summary>
	/// Start of the timeline; set in OnEnable and again in Start.
	/// </summary>
	private float birthTime;

	/// <summary>
	/// Set by OnGUI and acted on by Update.
	/// </summary>
	private bool deactivate;
	
	private bool logging;


	// ------------------------------------------------------------------------
	// Awake loop. Define logging.
	// ------------------------------------------------------------------------

	void Awake ()
	{
		logging = Debug.isDebugBuild;
	}
	
	
	// ------------------------------------------------------------------------
	// OnEnable loop. Reset birth time.
	// ------------------------------------------------------------------------
	
	void OnEnable ()
	{
		ResetBirthTime ();
	}
	
	
	// ------------------------------------------------------------------------
	// Start loop. Check that data is not invalid.
	// ------------------------------------------------------------------------
	
	void Start ()
	{
		// Both checks run; either one disables the fader, so OnGUI stops drawing.
		if (overlayImage == null)
		{
			if (logging) Debug.LogError ("--- OverlayFader [Update] : " + gameObject.name + " Overlay Image is missing. Aborting.");
			enabled = false;
		}
		
		if (fadeUpStart < 0f || fadeUpDuration < 0f || fadeDownStart < 0f || fadeDownDuration < 0f)
		{
			if (logging) Debug.LogError ("--- OverlayFader [Update] : " + gameObject.name + " one or more fade timing values is less than zero. Aborting.");
			enabled = false;
		}
		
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
		// Time.timeSinceLevelLoad restarts on scene load; a negative difference restarts the
		// timeline at zero.
		if (now < 0f)
		{
			ResetBirthTime ();
			now = 0f;
		}
		return now;
	}


	// ------------------------------------------------------------------------
	// Update loop. Deactivate any deactivation requests at runtime. Deactivating during OnGUI loop may cause issues.
	// ------------------------------------------------------------------------

	void Update ()
	{
		if (deactivate)
		{
			deactivate = false;
			gameObject.SetActive (false);
		}
	}
	
	
	// ------------------------------------------------------------------------
	// OnGUI loop. Set GUI depth at start of loop. Fade texture overlay by setting alpha to new value each loop step. Hold the overlay
	// between fade up and fade down. Deactivate or disable after fade down completes, depending on resetOnComplete.
	// ------------------------------------------------------------------------

	void OnGUI ()
	{
		GUI.depth = overlayDepth;
		
		if (enabled)
		{
			float now = Now ();
			
			// Example with fadeUpStart 1, fadeUpDuration 2, fadeDownStart 3 and fadeDownDuration
			// 1: alpha rises from 0 to 1 between 1 and 3, the image holds from 3 to 6, alpha falls
			// to 0 between 6 and 7, and after 7 the fader finishes.
			if (overlayFadeUp && now >= fadeUpStart)
			{
				if (now <= fadeUpStart + fadeUpDuration)
				{
					Color tempColor = Color.white;
					// Progress runs from 0 to 1 across the fade; a curve with keys remaps it, and
					// Mathf.Lerp clamps the result to the 0–1 range.
					float progress = (now - fadeUpStart) / fadeUpDuration;
					tempColor.a = Mathf.Lerp (0f, 1f, fadeUpInterpolation != null && fadeUpInterpolation.keys.Length > 0 ? fadeUpInterpolation.Evaluate (progress) : progress);
					GUI.color = tempColor;
					GUI.DrawTexture (new Rect (0f, 0f, Screen.width, Screen.height), overlayImage);
				}
				else if (!overlayFadeDown || now < fadeUpStart + fadeUpDuration + fadeDownStart)
				{
					// Hold: the image stays up after the fade up, with no end when there is no
					// fade down, otherwise until the fade down begins.
					GUI.DrawTexture (new Rect (0f, 0f, Screen.width, Screen.height), overlayImage);
				}
			}	

			
			// Fade-down timing is anchored to the end of the fade up even when overlayFadeUp is
			// false; in that case nothing is drawn before the fade down starts.
			if (overlayFadeDown && now >= fadeUpStart + fadeUpDuration + fadeDownStart)
			{
				if (now <= fadeUpStart + fadeUpDuration + fadeDownStart + fadeDownDuration)
				{
					Color tempColor = Color.white;
					float progress = (now - (fadeDownStart + (fadeUpStart + fadeUpDuration))) / fadeDownDuration;
					// Lerp runs from 1 to 0, so a curve value of 0 keeps the image opaque and a
					// value of 1 makes it clear.
					tempColor.a = Mathf.Lerp (1f, 0f, fadeDownInterpolation != null && fadeDownInterpolation.keys.Length > 0 ? fadeDownInterpolation.Evaluate (progress) : progress);
					GUI.color = tempColor;
					GUI.DrawTexture (new Rect (0f, 0f, Screen.width, Screen.height), overlayImage);
				}
				else
				{
					// With resetOnComplete the object is switched off on the next Update, and
					// OnEnable restarts the timeline on re-activation; otherwise the component is
					// disabled.
					if (resetOnComplete) deactivate = true;
					else enabled = false;
				}
			}
		}
	}
}
