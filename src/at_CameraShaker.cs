using UnityEngine;

/// <summary>
/// Adventure Toolkit - Camera Shaker
/// 
/// ABOUT THIS TOOL
/// 
/// Use this tool to jigger your camera around a bit to simulate an earthquake, a whack to their head, or a rumble of thunder.
/// 
/// HOW TO USE
///
/// Add this component to a game object. In the following description, the term camera refers to the assigned target object. If you don't use the inspector to assign a camera it will default to either the camera attached to this component in the editor or in its absence the Main Camera at runtime. To shake your target camera simply drag in input amplitude values along the three axes of position or rotation respectively. You can also specify the timing of shake and any output overrides you wish to use related to this equation. Shake attack controls how abrupt the shake starts, while the shake falloff controls how fast the shake eases out. The positional and rotational variances are used to randomize the shake amount to taste (the lower these numbers the more accurate and predictable the shake, with zero being manually specified only). You can also specify whether you wish to align the camera back to its starting values at the end of the event and whether you wish to disable this object or reset for future use. If you specify a non-zero value for frequency variance you can sometimes get excessive shake results, so proceed with caution.
/// 
/// VERSION INFORMATION
/// 
/// Current ATK Version: 2.5.0
/// Last Update (ATK Version): 2.5.0
/// 
/// </summary>
[AddComponentMenu("Adventure Toolkit/Cinematic/Camera Shaker")]
public class at_CameraShaker : MonoBehaviour
{

	//
	// MEMBER VARIABLES
	//
	
	/// <summary>
	/// Time in seconds from activation of this tool until camera shake begins.
	/// </summary>
	[Tooltip("Time in seconds from activation of this tool until camera shake begins.")]
	public float					shakeDelay		= 0.1f;
	
	/// <summary>
	/// The duration of the shake in seconds.
	/// </summary>
	[Tooltip("The duration of the shake in seconds.")]
	public float					shakeDuration	= 1f;
	
	/// <summary>
	/// The target camera to shake. If not specified, at runtime this will default to a Camera component on this object, or if nothing else, the Main Camera.
	/// </summary>
	[Tooltip("The camera to shake. If not specified, at runtime this will default to a Camera component on this object, or if nothing else, the Main Camera.")]
	public Camera					targetCamera;
	
	/// <summary>
	/// A measure of how forceful the shake performs initially, a number between zero and one. The higher the number, the more abrupt the shake will begin.
	/// </summary>
	[Tooltip("A measure of how forceful the shake performs initially, a number between zero and one. The higher the number, the more abrupt the shake will begin.")]
	public float					shakeAttack			= 0;
	
	/// <summary>
	/// The amount the shake should ramp down at the end, a number between zero and one. The higher the number, the more gradual the shake will fade out.
	/// </summary>
	[Tooltip("The amount the shake should ramp down at the end, a number between zero and one. The higher the number, the more gradual the shake will fade out.")]
	public float					shakeFalloff		= 1f;
	
	/// <summary>
	/// The amount of variation applied randomly to position shake along each axis, expressed as distance.
	/// </summary>
	[Tooltip("The amount of variation applied randomly to position shake along each axis, expressed as distance.")]
	public float					posVariance			= 0.1f;
	
	/// <summary>
	/// The amount of variation applied randomly to rotation shake along each axis, expressed as degrees.
	/// </summary>
	[Tooltip("The amount of variation applied randomly to rotation shake along each axis, expressed as degrees.")]
	public float					rotVariance			= 1f;
	
	/// <summary>
	/// The amplitude of shake position along each axis of movement, expressed as distance.
	/// </summary>
	[Tooltip("The amplitude of shake position along each axis of movement, expressed as distance.")]
	public Vector3					shakeCamPos;
	
	/// <summary>
	/// The amplitude of shake rotation along each axis of rotation, expressed in degrees.
	/// </summary>
	[Tooltip("The amplitude of shake rotation along each axis of rotation, expressed in degrees.")]
	public Vector3					shakeCamRot;
	
	/// <summary>
	/// The number of shake cycles to perform per second.
	/// </summary>
	[Tooltip("The number of shake cycles to perform per second.")]
	public float					shakeFrequency		= 0;
	
	/// <summary>
	/// The amount of variation applied randomly to frequency each frame, expressed as shake cycles per second. Note this variance has a lot of control over shake results.
	/// </summary>
	[Tooltip("The amount of variation applied randomly to frequency each frame, expressed as shake cycles per second. Note this variance has a lot of control over shake results.")]
	public float					frequencyVariance	= 0.1f;
	
	/// <summary>
	/// If true, will return the Target Camera to the transform position and rotation found at the beginning of the shake. If false, will leave the Target Camera at arbitrary transform values at the end of the shake.
	/// </summary>
	[Tooltip("If true, will return the Target Camera to the transform position and rotation found at the beginning of the shake. If false, will leave the Target Camera at arbitrary transform values at the end of the shake.")]
	public bool						returnOnComplete	= false;
	
	/// <summary>
	/// If true, will deactivate this game object upon completion of the shake event and repeat the event upon re-activation. If false, will disable this component instead.
	/// </summary>
	[Tooltip("If true, will deactivate this game object upon completion of the shake event and repeat the event upon re-activation. If false, will disable this component instead.")]
	public bool						resetOnComplete		= false;
	
	/// <summary>
	/// The time of the start of this sequence if the sequence were running from t = 0. This is typically zero, but in the case that the application is resumed other than at time t = 0, the timing of the sequence can be aligned accordingly.
	/// </summary>
	float							birthTime;
	
	/// <summary>
	/// Random phase offsets in [-1, 1] per axis. They are re-seeded on Start and after every
	/// finish, so each shake differs.
	/// </summary>
	Vector3							shakePosSinOffset;	// Normalized vector for varying our sine offsets
	Vector3							shakeRotSinOffset;
	Vector3							shakeFrequencyOffset;
	
	Vector3							camShakePos;
	Vector3							camShakeRot;
	
	Vector3							lastShakePos;
	Vector3							lastShakeRot;
	
	Vector3							origPos;		// So we can reset position when we're done
	Vector3							origRot;		// Ditto orientation
	
	bool							targetCamInit;
	
	bool							logging;
	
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
	/// Resets the birth time upon play initiation.
	/// </summary>
	void OnEnable()
	{
		// OnEnable restarts the clock, so re-activating after resetOnComplete deactivated the
		// object replays the full delay and shake.
		ResetBirthTime();
	}
	
	/// <summary>
	/// Finishes the shake upon disablement.
	/// </summary>
	void OnDisable()
	{
		// Disabling mid-shake removes or restores the offset, so the camera is not left displaced.
		// With no camera found there is nothing to restore.
		if (targetCamera != null)
			FinishShake();
	}
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		// Try to find a camera
		Camera cam = gameObject.GetComponent<Camera>();
		
		// Lookup order is the explicit target, then a Camera on this object, then the object
		// tagged MainCamera, then Camera.main.
		if (targetCamera == null)
		{
			// Try this camera first. If no camera, resort to a scene reference.
			if (cam != null)
				targetCamera = cam;
			else if (GameObject.FindGameObjectWithTag("MainCamera") != null)
				targetCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
			else 
				targetCamera = Camera.main;
		}
		
		if (targetCamera == null)
		{
			if (logging)	Debug.LogError("--- CameraShaker [Start] : " + gameObject.name + " Target Camera is not defined, no Camera component exists on this object, and Main Camera cannot be found. Aborting.");
			enabled = false;
			return;
		}

		ResetShake();
		ResetBirthTime();
	}
	
	/// <summary>
	/// Resets the birth time - the absolute time at which the camera shake begins.
	/// </summary>
	void ResetBirthTime ()
	{
		birthTime = Time.timeSinceLevelLoad;
	}
	
	/// <summary>
	/// Determines the amount of time that has passed since the beginning of the camera shake.
	/// </summary>
	/// <returns>
	/// A float value representing the amount of time that has passes since the beginning of the camera shake.
	/// </returns>
	float Now ()
	{
		float offset = Time.timeSinceLevelLoad - birthTime;
		
		// For paused games, this can occasionally lead to negative times.
		if (offset < 0)
		{
			ResetBirthTime();
			offset = 0;
		}
		return offset;
	}
	
	
	
	void Update ()
	{
		float now = Now();
		
		// If we're in the middle of the "shake" event.
		if (now > shakeDelay && now < shakeDelay + shakeDuration)
			ShakeUp(now);
		else if (now >= shakeDelay + shakeDuration)
		{
			// Done, return control to camera.
			FinishShake();
		}
	}
	
	/// <summary>
	/// Resets the shake to original attributes.
	/// </summary>
	void ResetShake ()
	{
		shakePosSinOffset = RandVect3();
		shakeRotSinOffset = RandVect3();
	}
	
	/// <summary>
	/// Finishes the shake into a defined end state or a random final orientation.
	/// </summary>
	void FinishShake ()
	{
		if (!returnOnComplete)
		{
			// Remove offsets.
			targetCamera.transform.Translate(-lastShakePos);
			targetCamera.transform.Rotate(-lastShakeRot);
		}
		
		// The snapshot is taken only in ShakeUp, so if the shake never started there is nothing to
		// restore.
		if (returnOnComplete && targetCamInit)
		{
			// Restore original orientation (translation and rotation) - in local space.
			targetCamera.transform.localPosition = origPos;
			targetCamera.transform.localEulerAngles = origRot;
		}
		
		// Reset some input variables on our shake-side of things.
		lastShakePos = Vector3.zero;
		lastShakeRot = Vector3.zero;
		
		// Cleared so the next shake takes a fresh snapshot of the camera's resting pose.
		targetCamInit = false;
		
		// Seed new shake setup.
		ResetShake();
		
		// Time to return control to player unless we're trying to repeat.
		if (resetOnComplete)
			gameObject.SetActive(false);
		else
			enabled = false;
	}
	
	/// <summary>
	/// Create a random-yet-bounded 3-vector - helper method
	/// </summary>
	/// <returns>
	/// The vector.
	/// </returns>
	Vector3 RandVect3 ()
	{
		Vector3 result;
		
		// Each component is in [-1, 1].
		result.x = Random.value * 2 - 1;
		result.y = Random.value * 2 - 1;
		result.z = Random.value * 2 - 1;
			
		return result;
	}
	
	/// <summary>
	/// Implement the actual "shake" animation.
	/// </summary>
	/// <param name='now'>
	/// The current time.
	/// </param>
	void ShakeUp ( float now )
	{
		// Presence if we need to restore camera back to original orientation,
		if (!targetCamInit)
		{
			origPos = targetCamera.transform.localPosition;
			origRot = targetCamera.transform.localEulerAngles;
			targetCamInit = true;
		}
		
		// Clamped each frame because the fields are public and can be changed at runtime.
		shakeAttack  = Mathf.Clamp(shakeAttack,0,1);
		shakeFalloff = Mathf.Clamp(shakeFalloff,0,1);
		
		// Normalised progress through the shake window: 0 when the delay ends, 1 when shakeDelay +
		// shakeDuration is reached. A zero shakeDuration never gets here, because the window test
		// in Update is then never true.
		float now01  = (now-shakeDelay) / shakeDuration;
		float envelopeStart = shakeAttack * 0.5f;
		float envelopeEnd = 0.5f + shakeFalloff * 0.5f;
		
		// The envelope runs the sine from envelopeStart to envelopeEnd times PI and peaks at
		// sin(PI/2). With shakeAttack 0 and shakeFalloff 1, interp rises from 0 to 1 at the
		// midpoint and back to 0 at the end. With shakeAttack 1 it starts at 1; with shakeFalloff 0
		// it ends at 1.
		float interp = Mathf.Sin( (now01 * (envelopeEnd-envelopeStart) + envelopeStart) * Mathf.PI );
		
		// Scaling by twice shakeDuration makes the sine count cycles over the whole shake. With
		// frequency 1 and duration 1, the sine argument runs 0..2 times PI, which is one full
		// period. The variance is re-rolled every frame, so the phase can jump between frames.
		shakeFrequencyOffset.x = 2 * shakeDuration * (shakeFrequency + frequencyVariance * (Random.value*2-1));
		shakeFrequencyOffset.y = 2 * shakeDuration * (shakeFrequency + frequencyVariance * (Random.value*2-1));
		shakeFrequencyOffset.z = 2 * shakeDuration * (shakeFrequency + frequencyVariance * (Random.value*2-1));
		
		// Movement randomness and inverse Normal
		camShakePos     = Vector3.zero;
		// Per-axis amplitude, re-randomised by up to ±posVariance each frame, is scaled by the
		// envelope and a sine. That sine is phase-shifted by a random offset in [-1, 1], which is
		// up to ±PI.
		camShakePos.x   = ( shakeCamPos.x + posVariance * (Random.value*2-1) ) * interp * Mathf.Sin( (shakeFrequencyOffset.x * now01 + shakePosSinOffset.x) * Mathf.PI);
		camShakePos.y   = ( shakeCamPos.y + posVariance * (Random.value*2-1) ) * interp * Mathf.Sin( (shakeFrequencyOffset.y * now01 + shakePosSinOffset.y) * Mathf.PI);
		camShakePos.z   = ( shakeCamPos.z + posVariance * (Random.value*2-1) ) * interp * Mathf.Sin( (shakeFrequencyOffset.z * now01 + shakePosSinOffset.z) * Mathf.PI);
		
		// Rotation randomness and inverse Normal
		camShakeRot     = Vector3.zero;
		// Rotation uses the same frequency offsets as position but its own random phase, so the
		// two do not move in lockstep.
		camShakeRot.x   = ( shakeCamRot.x + rotVariance * (Random.value*2-1) ) * interp * Mathf.Sin( (shakeFrequencyOffset.x * now01 + shakeRotSinOffset.x) * Mathf.PI);
		camShakeRot.y   = ( shakeCamRot.y + rotVariance * (Random.value*2-1) ) * interp * Mathf.Sin( (shakeFrequencyOffset.y * now01 + shakeRotSinOffset.y) * Mathf.PI);
		camShakeRot.z   = ( shakeCamRot.z + rotVariance * (Random.value*2-1) ) * interp * Mathf.Sin( (shakeFrequencyOffset.z * now01 + shakeRotSinOffset.z) * Mathf.PI);
		
		// Actually move the camera.
		targetCamera.transform.Translate( -lastShakePos + camShakePos );
		targetCamera.transform.Rotate( -lastShakeRot + camShakeRot );
		
		// Update old information
		lastShakePos = camShakePos;
		lastShakeRot = camShakeRot;
	}
}
