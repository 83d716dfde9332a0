using UnityEngine;

// ------------------------------------------------------------
// ---------- CLASSES [ Unity Component Types ] ---------------

[AddComponentMenu ("Adventure Toolkit/Scene/Scene Trigger")]
public class at_SceneTrigger : MonoBehaviour {
	
	// ---------- INSPECTOR FIELDS ----------------------------

	[Tooltip("The name of the scene to load. This scene must be included in the project Build Settings scene list to be available for loading.")]
	public string sceneName;									// Scene to load	
	/// <summary>
	/// Seconds since this scene loaded; zero or negative loads on the first Update.
	/// </summary>
	[Tooltip("Time in seconds from activation of this tool until the scene is loaded.")]
	public float relayDelay;									// Delay in loading scene
	
	private float birthTime;									// Time stamp of when this tool was activated
	private at_SceneManager sceneManager;						// Link to the SceneManager object
	private bool logging;										// Logging flag, true in debug builds
	
	// ---------- Monobehaviour Functions ---------------------
	
	void Awake () {
		// Set logging flag
		logging = Debug.isDebugBuild;
	}
	
	void Start () {
		// Find scene manager in this scene
		sceneManager = FindObjectOfType (typeof(at_SceneManager)) as at_SceneManager;
		// The missing-manager check does not return, so the birth time is still reset; Update
		// stays off because enabled is false.
		if (sceneManager == null) {
			if (logging) Debug.LogError ("--- SceneTrigger [Start] : " + gameObject.name + " cannot find valid scene manager in scene. Aborting.");
			enabled = false;
		}
		
		// Check some things before continuing
		if (sceneName == ""){
			if (logging) Debug.LogError ("--- SceneTrigger [Start] : " + gameObject.name + " Scene Name is missing. Aborting.");
			enabled = false;
		}
		
		ResetBirthTime ();
		return;
	}
	
	// Reset the birth time
	void ResetBirthTime () {
		birthTime = Time.timeSinceLevelLoad;
 	}

 	// Return the time elapsed since birth
	float Now () {
		float lifetime;
		lifetime = Time.timeSinceLevelLoad - birthTime;
		// A negative span means the level timer restarted, so counting starts again from zero.
		if (lifetime < 0)
		{
			ResetBirthTime ();
			lifetime = 0;
		}
		return lifetime;
	}
	
	// Check for trigger bind
	void Update () {
		if (Now () >= relayDelay) OnTrigger ();
	}	
	
	// Kill time and load a scene
	void OnTrigger () {
		// Disables itself after one request so the async load is started only once.
		if (sceneManager != null) sceneManager.SwitchScene (sceneName);
		enabled = false;
		return;
	}
}
