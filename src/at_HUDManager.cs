using UnityEngine;

// Utility to display a fullscreen texture in response to interaction.
// Textures are defined through an array, and state is controlled
// via event handlers.
[AddComponentMenu("Adventure Toolkit/Interaction/HUD Manager")]
public class at_HUDManager : MonoBehaviour
{
	[Tooltip("A list of textures to display on screen upon trigger.")]
	public Texture[] hudTextures;
	[Tooltip("The layer order of this HUD Manager. The larger the number, the more behind the layer is configured to display textures.")]
	public int hudDepth;
	[Tooltip("The top edge of the texture, expressed as a ratio of vertical screen space, which is typically a number between zero and one.")]
	public float hudTop;
	[Tooltip("The left edge of the texture, expressed as a ratio of horizontal screen space, which is typically a number between zero and one.")]
	public float hudLeft;
	[Tooltip("The width of the texture, expressed as a ratio of horizontal screen space, which is typically a number between zero and one. The height of the texture will remain in proportion.")]
	public float hudWidth;
	[Tooltip("The duration of the fade in seconds. The fade is an option when triggered.")]
	public float fadeDuration = 1.0f;
	[Tooltip("The target top to fade to.")]
	public float fadeTop;
	[Tooltip("Optional animation curve for the top edge to follow during the fade. If none is defined, will interpolate linearly.")]
	public AnimationCurve fadeTopCurve;
	[Tooltip("The target left to fade to.")]
	public float fadeLeft;
	[Tooltip("Optional animation curve for the left edge to follow during the fade. If none is defined, will interpolate linearly.")]
	public AnimationCurve fadeLeftCurve;
	[Tooltip("The target width to fade to.")]
	public float fadeWidth;
	[Tooltip("Optional animation curve for the width to follow during the fade. If none is defined, will interpolate linearly.")]
	public AnimationCurve fadeWidthCurve;
	[Tooltip("The color representing the target to fade to. This color includes an alpha channel for transparency.")]
	public Color fadeColor = Color.clear;
	
	// Internal properties
	int currentHUD = -1; // Current HUD Texture index, updated via event
	
	// Fade state
	float currentTop;
	float currentLeft;
	float currentWidth;
	float currentProgress;
	float fadeTime;
	bool fading;
	bool reverseFade;
	
	// Whether component should generate debug messages
	bool logging;
	
	void Awake()
	{
		// Error and warning messages appear only in development builds.
		logging = Debug.isDebugBuild;
	}
	
	// Validate configuration before a fade is triggered
	void Start()
	{
		// Validate texture array
		bool valid = true;
		// A single missing texture disables the whole component, because OnGUI reads the width and
		// height of the selected texture.
		foreach(Texture tex in hudTextures)
			if (tex == null) valid = false;
		
		if (!valid)
		{
			if (logging) Debug.LogError("--- HUDManager [Start] : " + name + " Hud Textures array contains missing elements. Aborting.");
			enabled = false;
		}
		
		// Ensure sufficient animation curve keys exist
		if ((fadeTopCurve != null) && (fadeTopCurve.keys.Length < 1))
		{
			// An empty curve evaluates to zero everywhere, which would pin the fade at its target;
			// a 0-to-1 ramp makes it behave linearly.
			fadeTopCurve.AddKey(0.0f, 0.0f);
			fadeTopCurve.AddKey(1.0f, 1.0f);
		}
		
		if ((fadeLeftCurve != null) && (fadeLeftCurve.keys.Length < 1))
		{
			fadeLeftCurve.AddKey(0.0f, 0.0f);
			fadeLeftCurve.AddKey(1.0f, 1.0f);
		}
		
		if ((fadeWidthCurve != null) && (fadeWidthCurve.keys.Length < 1))
		{
			fadeWidthCurve.AddKey(0.0f, 0.0f);
			fadeWidthCurve.AddKey(1.0f, 1.0f);
		}
		
		// Puts the texture at the fade target so an early fade frame does not start from zeroed
		// positions.
		SetFade();
		ResetFadeTime();
	}
	
	// If e.g. the game is paused, reset the change time allow things
	// begun earlier to finish
	void ResetFadeTime()
	{
		fadeTime = Time.timeSinceLevelLoad;
	}
	
	// Check the fade timer, reset if it has not yet been initiated
	float Now()
	{
		// A negative elapsed time restarts the timer from the current level time, so the fade
		// begins at progress 0 instead of a negative value.
		float time = Time.timeSinceLevelLoad - fadeTime;
		if (time <0.0f)
		{
			ResetFadeTime();
			time = 0.0f;
		}
		return time;
	}
	
	// Switch to a new HUD texture upon event trigger
	public void RequestHUDStep(int idx)
	{
		// Check range; use -1 to turn HUD off
		if ((idx < 0) || (idx >= hudTextures.Length))
			if (logging) Debug.LogWarning("--- HUDManager [RequestHUDStep] : " + name + " requested HUD Texture index " + idx + " out of range. Will ignore.");
		
		// The index is stored even when out of range; drawing checks the range each frame, so -1
		// or any bad index simply hides the texture.
		currentHUD = idx;
		// A step shown without a fade is drawn untinted, even after a finished reverse fade.
		if (!fading) reverseFade = false;
	}
	
	// Set fade variables
	public void SetFade()
	{
		currentTop = fadeTop;
		currentLeft = fadeLeft;
		currentWidth = fadeWidth;
		if (reverseFade) 
			currentProgress = 1.0f;
		else
			currentProgress = 0.0f;
	}

	// Set fade and index
	public void RequestHUDFade(int step, bool reverse)
	{
		fading = true;
		// SetFade reads reverseFade before it is updated here, so the starting progress comes from
		// the previous request's direction until the first OnGUI frame recomputes it.
		SetFade();
		reverseFade = reverse;
		ResetFadeTime();
		RequestHUDStep(step);
	}
	
	Color SetColor()
	{
		Color result = fadeColor;
		// Progress 0 tints with fadeColor and 1 with opaque white; the default clear color fades
		// from invisible to full texture.
		result.r = Mathf.Lerp(fadeColor.r, Color.white.r, currentProgress);
		result.g = Mathf.Lerp(fadeColor.g, Color.white.g, currentProgress);
		result.b = Mathf.Lerp(fadeColor.b, Color.white.b, currentProgress);
		result.a = Mathf.Lerp(fadeColor.a, Color.white.a, currentProgress);
		
		return result;
	}
	
	// Called after fully manupulating GUI to display
	void OnGUI()
	{
		GUI.depth = hudDepth;

		if (fading)
		{
			float time = Now();
			
			// Don't fade beyond zero or past one
			if (reverseFade)
				currentProgress = 1.0f - (time/fadeDuration);
			else
				currentProgress = time/fadeDuration;
				
			// The fade ends once progress leaves the 0..1 range in its direction; it is then
			// clamped to the end value and fading stops, so the next frame draws at the resting
			// HUD position.
			if ((reverseFade && (currentProgress > 0.0f)) || (!reverseFade && (currentProgress < 1.0f)))
			{
	
				/// Fade in provided animation curve or interpolate linearly
				currentTop = (fadeTop + (hudTop - fadeTop) * fadeTopCurve.Evaluate(currentProgress));
				currentLeft = (fadeLeft + (hudLeft - fadeLeft) * fadeLeftCurve.Evaluate(currentProgress));
				currentWidth = (fadeWidth + (hudWidth - fadeWidth) * fadeWidthCurve.Evaluate(currentProgress));
			}
			else
			{
				if (reverseFade)
					currentProgress = 0.0f;
				else
					currentProgress = 1.0f;
					
				fading = false;
			}
			
			GUI.color = SetColor();
			
			// Only display when enabled and in range
			if ((currentHUD > -1) && (currentHUD < hudTextures.Length))
				GUI.DrawTexture(new Rect( (currentLeft * Screen.width) , (currentTop * Screen.height)  , (currentWidth * Screen.width) , (currentWidth * Screen.width) * ((float)hudTextures[currentHUD].height/(float)hudTextures[currentHUD].width)), hudTextures[currentHUD]);
		}
		else
		{
			if ((currentHUD > -1) && (currentHUD < hudTextures.Length))
			{
				// After a finished reverse fade the texture stays drawn at the HUD position,
				// tinted with fadeColor at progress 0.
				if (reverseFade)
				{
					currentProgress = 0.0f;
					GUI.color = SetColor();
				}
				
				GUI.DrawTexture(new Rect( (hudLeft * Screen.width) , (hudTop * Screen.height)  , (hudWidth * Screen.width) , (hudWidth * Screen.width) * ((float)hudTextures[currentHUD].height/(float)hudTextures[currentHUD].width)), hudTextures[currentHUD]);
			}
		}
	}
}
