using UnityEngine;

/// <summary>
/// Adventure Toolkit - Cinematic Camera Manager
/// 
/// ABOUT THIS TOOL
/// 
/// At its simplest this tool is used to fit and hold a camera transform around an object for preset durations of time until it is locked to a new object to prepare for additional shots. This capability allows a user configurable framework for creating cinematic camera moves and transitions between static or dynamic camera locations around objects in a scene for a predetermined length of time or until a request is made to cut to another shot.
/// 
/// HOW TO USE
/// 
/// Create a camera object (or two) in your scene. Attach a camera component. This object becomes the target of your shot. Create another separate camera for the shot. Attach a camera component and an instance of at_CameraFitToObj to it. Given the type of shot you want (dolly, close, etc.), set it up to align to your subject. Also to help you visualize during development you can disable your main camera object in the scene and enable this new shot camera, making it the "Asset Flythrough" camera when you play the scene. Add an instance of this tool, at_CameraManager to an object in your scene (typically the camera you consider the main camera). Drag this new camera with its containing at_CameraFitToObj component instance into the Cine Cam array of the tool. Now play the scene to see the shot. If you need to align the shot more closely simply adjust the alignment parameters on the at_CameraFitToObj until you have the shot you need. You can chain multiple shots together provided you specify a duration for the shot to last, at which point the tool will contiue to the next camera that leads to the next shot. You can also trigger a shot and break out of continuous chaining at any time from code by making a call to RequestCineCut. The camera manager tool provides the stitching between multiple static or dynamic camera locations and alignments, and when used in conjunction with our sound, scripting, and spline tools opens the door for a very wide range of complex camera transitions and movement.
/// 
/// VERSION INFORMATION
/// 
/// Current ATK Version: 2.5.0
/// Last Update (ATK Version): 2.5.0
/// 
/// </summary>
[AddComponentMenu("Adventure Toolkit/Cinematic/Camera Manager")]
public class at_CameraManager : MonoBehaviour
{
	//
	// CLASS DEFINITION
	//
	
	[System.Serializable]
	public class CineCutCam
	{
		/// <summary>
		/// Optional name for this shot. This will overwrite the generic 'Element' default label.
		/// </summary>
		[Tooltip("Optional name for this shot. This will overwrite the generic 'Element' default label.")]
		public string				cutLabel;
		/// <summary>
		/// The camera used in this shot. Camera objects will be deactivated at the beginning of this cinematic and activated in sequence.
		/// </summary>
		[Tooltip("The camera used in this shot. Camera objects will be deactivated at the beginning of this cinematic and activated in sequence.")]
		public Camera				cutToCam;
		/// <summary>
		/// The duration of the shot in seconds. However, if this value is zero, the shot length will be considered infinite.
		/// </summary>
		[Tooltip("The duration of the shot in seconds. However, if this value is zero, the shot length will be considered infinite.")]
		public float				cutDuration;
		/// <summary>
		/// Optional reference to an object to activate upon reaching this shot.
		/// </summary>
		[Tooltip("Optional reference to an object to activate upon reaching this shot.")]
		public GameObject			activateOnCut;
	}
	
	//
	// MEMBER VARIABLES
	//
	
	/// <summary>
	/// A list of shots in this cinematic sequence.
	/// </summary>
	[Tooltip("A list of shots in this cinematic sequence.")]
	public CineCutCam[]				cineCuts;
	
	/// <summary>
	/// The camera that will be suspended during this cinematic sequence. Typically this is the Main Camera object, and if none is specified, this value will default to Main Camera at runtime.
	/// </summary>
	[Tooltip("The camera that will be suspended during this cinematic sequence. Typically this is the Main Camera object, and if none is specified, this value will default to Main Camera at runtime.")]
	public Camera					managedCamera;
	
	/// <summary>
	/// If true, Audio Listeners will be disabled and use of a separate Audio Listener tool is assumed. If false, Audio Listeners will be toggled on each camera object in sequence.
	/// </summary>
	[Tooltip("If true, Audio Listeners will be disabled and use of a separate Audio Listener tool is assumed. If false, Audio Listeners will be toggled on each camera object in sequence.")]
	public bool						useMicrophone;
	
	/// <summary>
	/// Optional reference to an object to activate upon completion of this cinematic sequence.
	/// </summary>
	[Tooltip("Optional reference to an object to activate upon completion of this cinematic sequence.")]
	public GameObject				activateOnComplete;
	
	/// <summary>
	/// The time of the start of this sequence if the sequence were running from t = 0. This is typically zero, but in the case that the application is resumed other than at time t = 0, the timing of the sequence can be aligned accordingly.
	/// </summary>
	float							birthTime;
	
	/// <summary>
	/// The amount of time that has passed since the beginning of the cinematic.
	/// </summary>
	float							aggregateTime;
	
	/// <summary>
	/// True if there are enough camera assignments to create a valid sequence.
	/// </summary>
	bool							cameraCutsValid;
	
	/// <summary>
	/// True if the current camera shot has been assigned to the managed camera.
	/// </summary>
	bool							cameraHasCut;
	
	/// <summary>
	/// The index within the cinematic camera array that currently controls the shot.
	/// </summary>
	int								currentCamIndex;
	
	/// <summary>
	/// The index within the cinematic camera array that controlled the last shot.
	/// </summary>
	int								lastCamIndex	= -1;
	
	bool							logging;
	
	//
	// CLASS METHODS
	//
	
	/// <summary>
	/// Initialize logging in case this is a debug build.
	/// </summary>
	void Awake()
	{
		logging = Debug.isDebugBuild;
	}
	
	/// <summary>
	/// Reset the time of creation to appropriately synchronize sequence timing.
	/// </summary>
	void OnEnable()
	{
		// OnEnable runs before Start, so on first activation this returns and Start does the
		// setup. Later re-enables restart the whole sequence from shot 0.
		if (!cameraCutsValid)
			return;
		
		ResetBirthTime();
		aggregateTime = 0;
		cameraHasCut = false;
		currentCamIndex = 0;
		// A lastCamIndex of -1 makes the first CutTo take the branch that switches off the managed
		// camera.
		lastCamIndex = -1;

		if (managedCamera != null && useMicrophone)
			SetAudioListener(managedCamera, false);

		InitializeCineCams();
	}
	
	/// <summary>
	/// Reset the original shot when the tool is deactivated.
	/// </summary>
	void OnDisable()
	{
		// Hands the view back to the managed camera if a sequence was still running when disabled.
		if (currentCamIndex != -1)
			CutTo(-1);
	}
	
	/// <summary>
	/// Gather necessary information to begin shot sequence.
	/// </summary>
	void Start()
	{
		// Find our camera - either specified or main.
		if (managedCamera == null)
			managedCamera = Camera.main;
		
		// This covers an object tagged MainCamera that Camera.main did not return.
		if (managedCamera == null && GameObject.FindGameObjectWithTag("MainCamera") != null)
			managedCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
		
		if (managedCamera == null)
		{
			if (logging)	Debug.LogError("--- CameraManager [Start] : " + gameObject.name + " both Managed Camera and default MainCamera are missing. Aborting.");
			enabled = false;
		}
		else
		{
			// Valid camera, disable sound (if requested).
			if (useMicrophone)
				SetAudioListener(managedCamera, false);
			
			// An empty sequence has no shot to cut to.
			cameraCutsValid = cineCuts.Length > 0;
		}

        // A negative duration is clamped to zero, which makes that shot last until RequestCineCut
        // is called.
        foreach (CineCutCam cut in cineCuts)
        {
            if (cut.cutDuration < 0)
            {
                if (logging)	Debug.LogWarning("-- CameraManager [Start] : " + gameObject.name + " Cine Cut " + cut.cutLabel + " Cut Duration is less than zero. Will use a duration of zero.");
                cut.cutDuration = Mathf.Max(cut.cutDuration, 0);
            }
        }

		// Cameras setup
		InitializeCineCams();
		// InitializeCineCams clears cameraCutsValid on the first null entry or null camera, so one
		// missing camera aborts the whole sequence.
		if (!cameraCutsValid)
		{
			if (logging)	Debug.LogError("--- CameraManager [Start] : " + gameObject.name + " Cine Cut sequence is empty or has at least one missing Cut To Cam. Aborting.");
			enabled = false;
		}
		
		ResetBirthTime();
	}
	
	/// <summary>
	/// Resets the birth time - the absolute time at which the shot sequence begins.
	/// </summary>
	void ResetBirthTime ()
	{
		birthTime = Time.timeSinceLevelLoad;
	}
	
	/// <summary>
	/// Determines the amount of time that has passed since the beginning of the shot sequence.
	/// </summary>
	/// <returns>
	/// A float value representing the amount of time that has passes since the beginning of the shot sequence.
	/// </returns>
	float Now ()
	{
		// Measured from birthTime, so re-enabling restarts timing from zero.
		float offset = Time.timeSinceLevelLoad - birthTime;
		
		// For paused games, this can occasionally lead to negative times.
		if (offset < 0f)
		{
			// A negative offset rebases the clock to now instead of returning a negative time.
			ResetBirthTime();
			offset = 0f;
		}
		return offset;
	}
	
	/// <summary>
	/// Main body - handles transitioning cameras.
	/// </summary>
	void Update ()
	{
		// -1 means control is back on the managed camera and the sequence is idle.
		if (currentCamIndex == -1)
			return;
		
		// aggregateTime is the summed duration of the finished shots. With shots of 2 s and 3 s,
		// shot 0 ends once Now passes 2, and shot 1 ends once Now passes 5.
		float aggregateShotTime = Now() - aggregateTime;
		
		float shotTime = cineCuts[currentCamIndex].cutDuration;
		// A zero duration never advances, so the shot holds until RequestCineCut is called.
		if (aggregateShotTime > shotTime && shotTime > 0)
		{
			// Move to the next shot.
			if (currentCamIndex + 1 >= cineCuts.Length)
			{
				// We're done, quit the transition.
				CutTo(-1);

                if (activateOnComplete != null)
                    activateOnComplete.SetActive(true);
			}
			else
				CutTo(currentCamIndex + 1);
			
			// The end-of-shot time is added rather than the current time, so frame overshoot does
			// not push later cuts back.
			aggregateTime += shotTime;
			// On the next frame the else branch activates the new shot's activateOnCut object and
			// makes the cut current.
			cameraHasCut = false;
		}
		else
			if (!cameraHasCut)
		{
			// No one requested we jump.
			if (cineCuts[currentCamIndex].activateOnCut != null)
				cineCuts[currentCamIndex].activateOnCut.SetActive(true);

			CutTo(currentCamIndex);
			cameraHasCut = true;
		}
	}
	
	//
	// ACCESSORS
	//
	
	/// <summary>
	/// Exposes the CutCam functionality to the user.
	/// </summary>
	/// <param name='CamIndex'>
	/// The index of the shot to activate.
	/// </param>
	public void RequestCineCut( int CamIndex )
	{
		// Valid indices are -1, meaning the managed camera, through cineCuts.Length - 1.
		if (CamIndex < -1 || CamIndex > cineCuts.Length-1)
		{
			if (logging)	Debug.LogWarning("--- CameraManager [RequestCineCut] : " + gameObject.name + " requested Cine Cut index " + CamIndex + " is out of range. Like all arrays, the first element has an index of zero, the next is one, etc. Will ignore.");
			return;
		}
		
		lastCamIndex = currentCamIndex;
		currentCamIndex = CamIndex;
		// The requested shot lasts its Cut Duration from this cut.
		aggregateTime = Now();
		
		// If cameras have changed, we need to reinitialize.
		InitializeCineCams();
		
		if (CamIndex > -1 && cineCuts[currentCamIndex].activateOnCut != null)
			cineCuts[currentCamIndex].activateOnCut.SetActive(true);

		CutTo(CamIndex);
	}
	
	/// <summary>
	/// Initializes the cinematic camera for shots. This is called whenever a camera needs to be reinitialized - at the beginning of a sequence or when a RequestCineCutCam is called.
	/// </summary>
	void InitializeCineCams ()
	{
		// Setup our camera list (subsequent cameras are off by default)
		foreach (CineCutCam cut in cineCuts)
		{
			// Stops at the first invalid entry, so cameras after it are not deactivated.
			if (cut == null || cut.cutToCam == null)
			{
				cameraCutsValid = false;
				return;
			}

			// Every shot camera starts inactive, and CutTo turns on only the one in use.
			cut.cutToCam.gameObject.SetActive(false);
			
			SetAudioListener(cut.cutToCam, false);
		}
	}
	
	/// <summary>
	/// Toggles the audio listener on the specified camera.
	/// </summary>
	/// <param name='cam'>
	/// The camera to toggle the listener on.
	/// </param>
	/// <param name='enableListener'>
	/// If set to <c>true</c> enable – otherwise disable – the listener.
	/// </param>
	void SetAudioListener ( Camera cam, bool enableListener )
	{
		if (cam != null && cam.gameObject != null)
		{
			AudioListener cameraMicrophone = cam.gameObject.GetComponent<AudioListener>();
			if (cameraMicrophone != null)
			  	cameraMicrophone.enabled = enableListener;
		}
	}
	
	/// <summary>
	/// Cuts to the camera at the specified cut index.
	/// </summary>
	/// <param name='CutCamIndex'>
	/// The destination camera index for this cut. If this value is -1, the cut will move to the managed camera.
	/// </param>
	void CutTo ( int CutCamIndex )
	{
		// Are we moving to the managed camera?
		if (CutCamIndex == -1)
		{
			// Old camera
			if (currentCamIndex > -1 && currentCamIndex < cineCuts.Length && cineCuts[currentCamIndex].cutToCam != null)
			{
				cineCuts[currentCamIndex].cutToCam.gameObject.SetActive(false);
				if (!useMicrophone)
					SetAudioListener(cineCuts[currentCamIndex].cutToCam, false);
			}
			
			// New camera
			if (managedCamera != null)
			{
				managedCamera.gameObject.SetActive(true);
				if (!useMicrophone)
					SetAudioListener(managedCamera, true);
			}
		}
		// Moving away from the managed camera?
		else if (lastCamIndex == -1)
		{
			// Old camera
			if (managedCamera != null)
			{
				managedCamera.gameObject.SetActive(false);
				if (!useMicrophone)
					SetAudioListener(managedCamera, false);
			}
			
			// New camera
			if (cineCuts[currentCamIndex].cutToCam != null)
			{
				cineCuts[currentCamIndex].cutToCam.gameObject.SetActive(true);
				if (!useMicrophone)
					SetAudioListener(cineCuts[currentCamIndex].cutToCam, true);
			}
			else
			{
				if (logging)	Debug.LogWarning("--- CameraManager [CutTo] : " + gameObject.name + " Cine Cam index " + currentCamIndex + " Cut To Cam is missing. Will ignore.");
			}
		}
		// Just a normal cut.
		else
		{
			// Old camera
			if (cineCuts[currentCamIndex].cutToCam != null)
			{
				cineCuts[currentCamIndex].cutToCam.gameObject.SetActive(false);
				if (!useMicrophone)
					SetAudioListener(cineCuts[currentCamIndex].cutToCam, false);
			}
			
			// New camera
			if (cineCuts[CutCamIndex].cutToCam != null)
			{
				cineCuts[CutCamIndex].cutToCam.gameObject.SetActive(true);
				if (!useMicrophone)
					SetAudioListener(cineCuts[CutCamIndex].cutToCam, true);
			}
			else
			{
				if (logging)	Debug.LogWarning("--- CameraManager [CutTo] : " + gameObject.name + " Cine Cam index " + currentCamIndex + " Cut To Cam is missing. Will ignore.");
			}
		}
		
		// lastCamIndex is recorded so that a following cut knows whether the managed camera is
		// currently live.
		lastCamIndex = currentCamIndex;
		currentCamIndex = CutCamIndex;
	}
}
