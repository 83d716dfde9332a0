using UnityEngine;

/// <summary>
/// Adventure Toolkit - Camera Zoomer
/// 
/// ABOUT THIS TOOL
/// 
/// Use this tool to zoom in or out with the specified camera, creating an illusion of depth of field in scene. This tool uses the camera's FOV (Field Of View) to adjust the visual result.
/// 
/// HOW TO USE
/// 
/// Add this component to an object in your scene, ideally the camera you wish to modify. Specify the target camera if it is else than the one attached to this object or the main camera (which is assumed in the absence of an existing camera component or a target elsewhere). It's suggested to specify the target camera in the event the Zoomer component is attached to an object other than the camera you wish to zoom. And never, ever use the same camera to influence the zoom results as you are zooming, or this tool will attempt to disable itself since no camera means no means of zooming. Next, specify the target FOV value. Assign a delay in seconds between the activation of the ATK_CameraZoomer component (a MonoBehaviour) and the beginning of the zoom. Next assign a duration, the timing of the camera zoom in seconds. Optionally assign an AnimationCurve to use either pre-assigned AnimationCurve wrap modes or linear interpolation. If none is specified, linear interpolation is assumed. Lastly, if you wish to use this tool as a command-and-forget tool, specify Reset on Complete to deactivate the tool upon event conclusion. Otherwise, the Zoomer tool will simply disable itself, resulting in the ability to zoom again in the future at your own command via code.
/// 
/// VERSION INFORMATION
/// 
/// Current ATK Version: 2.5.0
/// Last Update (ATK Version): 2.5.0
/// 
/// </summary>
[AddComponentMenu("Adventure Toolkit/Cinematic/Camera Zoomer")]
public class at_CameraZoomer : MonoBehaviour {
	
	//
	// MEMBER VARIABLES
	//
	
	/// <summary>
	/// The camera to zoom. If none is defined, will default to the camera component on this object, or the main camera if that fails.
	/// </summary>
	[Tooltip("The camera to zoom. If none is defined, will default to the camera component on this object, or the main camera if that fails.")]
	public Camera				zoomCamera;
	
	/// <summary>
	/// The Field Of View target value to zoom toward. This must be a value between one and 179.
	/// </summary>
	[Tooltip("The Field Of View target value to zoom toward. This must be a value between one and 179.")]
	public float				targetFieldOfView;
	
	/// <summary>
	/// Time in seconds from activation of this tool until camera zoom begins.
	/// </summary>
	[Tooltip("Time in seconds from activation of this tool until camera zoom begins.")]
	public float				zoomDelay;
	
	/// <summary>
	/// The duration of the zoom in seconds.
	/// </summary>
	[Tooltip("The duration of the zoom in seconds.")]
	public float				zoomDuration;
	
	/// <summary>
	/// Optional rate of zoom over time. If not defined, will interpolate linearly.
	/// </summary>
	[Tooltip("Optional rate of zoom over time. If not defined, will interpolate linearly.")]
	public AnimationCurve		zoomInterpolation;
	
	/// <summary>
	/// If true, will deactivate this tool upon completion of the zoom and repeat the zoom upon re-activation.
	/// </summary>
	[Tooltip("If true, will deactivate this tool upon completion of the zoom and repeat the zoom upon re-activation.")]
	public bool					resetOnComplete;

	/// <summary>
	/// The time of the start of this sequence if the sequence were running from t = 0. This is typically zero, but in the case that the application is resumed other than at time t = 0, the timing of the sequence can be aligned accordingly.
	/// </summary>
	float						birthTime;
	
	/// <summary>
	/// The original FOV of the zoom camera.
	/// </summary>
	float						origFieldOfView;
	bool						logging;
	
	//
	// CLASS METHODS
	//
	
	/// <summary>
	/// Initializes logging if we are in a debug build.
	/// </summary>
	void Awake()
	{
		logging = Debug.isDebugBuild;
	}
	
	/// <summary>
	/// Resets the birth time when enabled, so that the activation of this tool intitiates the timers.
	/// </summary>
	void OnEnable()
	{
		// Only use birth time if we're going to have a single-event, otherwise let this object enable/disable as we need it to be.
		if (resetOnComplete)
			ResetBirthTime();
	}
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start ()
	{
		// Find a camera in the event an target hasn't been specified.
		if (zoomCamera == null)
			zoomCamera = gameObject.GetComponent<Camera>();
		if (zoomCamera == null)
			zoomCamera = Camera.main;
		
		if (zoomCamera == null)
		{
			if (logging)	Debug.LogError("--- CameraZoomer [Start] : " + gameObject.name + " Zoom Camera missing, no camera component attached and unable to locate main camera. Aborting.");
			enabled = false;
			return;
		}
		
		// Field Of View value is only valid between zero and 180 (clamp at 179).
		if (targetFieldOfView < 1 || targetFieldOfView > 179)
		{
			if (logging)	Debug.LogWarning("--- CameraZoomer [Start] : " + gameObject.name + " Target Field Of View is invalid. It must be a value between one and 179. Will clamp to this range.");
			targetFieldOfView = Mathf.Clamp(targetFieldOfView, 1, 179);
		}
		
		// A duration of zero makes UpdateZoom jump straight to the target FOV.
		if (zoomDuration < 0)
		{
			if (logging)	Debug.LogWarning("--- CameraZoomer [Start] : " + gameObject.name + " Zoom Duration is less than zero. Will use a value of zero.");
			zoomDuration = 0;
		}
		
		// This only warns. Update never deactivates the object when it holds the zoom camera, and
		// disables the component instead.
		if (zoomCamera == gameObject.GetComponent<Camera>() && resetOnComplete)
		{
			if (logging)	Debug.LogWarning("--- CameraZoomer [Start] : " + gameObject.name + " is the Zoom Camera, but Reset On Complete is true. This would deactivate the camera upon completion of the zoom. Suggest making a separate tool for this zoom. Will ignore.");
		}
		
		// Record the original FOV.
		origFieldOfView = zoomCamera.fieldOfView;
		
		// Get our time gaps
		ResetBirthTime();
	}
	
	/// <summary>
	/// Resets the birth time - the absolute time at which the camera zoom begins.
	/// </summary>
	void ResetBirthTime ()
	{
		birthTime = Time.timeSinceLevelLoad;
	}
	
	/// <summary>
	/// Determines the amount of time that has passed since the beginning of the zoom.
	/// </summary>
	/// <returns>
	/// A float value representing the amount of time that has passes since the beginning of the zoom.
	/// </returns>
	float Now ()
	{
		float offset = Time.timeSinceLevelLoad - birthTime;
		
		// For paused games, this can occasionally lead to negative times.
		if (offset < 0f)
		{
			ResetBirthTime();
			offset = 0f;
		}
		return offset;
	}
	
	/// <summary>
	/// Main program body.
	/// </summary>
	void Update ()
	{
		float now = Now();
		if (now > zoomDelay){
			// The final frame is evaluated at exactly the end time, so the zoom lands on the
			// curve's value at t = 1 whatever the frame overshoot.
			if (now >= zoomDelay + zoomDuration){
				// We're done!
				UpdateZoom(zoomDelay + zoomDuration);
				
				// Return control to the user (as needed).
				if (resetOnComplete && zoomCamera != gameObject.GetComponent<Camera>())
					gameObject.SetActive(false);
				else
					enabled = false;
			}
			else{
				// Update camera status
				UpdateZoom(now);
			}
		}
	}
	
	/// <summary>
	/// Updates the FOV of the camera based on the time (a.k.a. zoom or unzoom the camera).
	/// </summary>
	/// <param name='now'>
	/// The current time.
	/// </param>
	void UpdateZoom (float now)
	{
		float		timeParam	= 0;
		float		targetFOV;
		
		// Get interpolation 0..1 (percent complete)
		if (zoomDuration != 0)
			timeParam = (now - zoomDelay) / zoomDuration;
		else
			timeParam = 1;
		
		// Insert optional interpolation modification (e.g. for custom ease-in/out functionality).
		if (zoomInterpolation != null && zoomInterpolation.keys.Length > 0)
			timeParam = zoomInterpolation.Evaluate(timeParam);
		
		// Our new FOV is interpolated between the two value (t).
		targetFOV = origFieldOfView + timeParam * (targetFieldOfView - origFieldOfView);
		// Clamped after the curve because a curve may return values outside 0..1 and overshoot the
		// valid FOV range.
		targetFOV = Mathf.Clamp(targetFOV, 1, 179);
		
		zoomCamera.fieldOfView = targetFOV;
	}
}
