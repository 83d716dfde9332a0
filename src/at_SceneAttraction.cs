using UnityEngine;
using UnityEngine.SceneManagement;

// ------------------------------------------------------------
// ---------- CLASSES [ Unity Component Types ] ---------------

[AddComponentMenu ("Adventure Toolkit/Scene/Scene Attraction")]
public class at_SceneAttraction : MonoBehaviour {
	
	// ---------- INSPECTOR FIELDS ----------------------------

	[Tooltip("The name of the scene to load after the Attract Delay. Note that this scene must be included in the project Build Settings.")]
	public string attractScene;									// Scene to load when attract sequence is done	
	/// <summary>
	/// Compared against seconds since this scene loaded; zero or a negative value loads the attract
	/// scene on the first Update.
	/// </summary>
	[Tooltip("The time in seconds after activation to load the Attract Scene.")]
	public float attractDelay;									// Time to wait before loading attract scene

	private bool logging;										// Logging flag, true in debug builds
	private float birthTime;									// Time when this tool was activated

	private at_MenuManager menuManager;							// A link to the Menu Manager in this scene

	// ---------- Monobehaviour Functions -------------------
	
	void Awake () {
		logging = Debug.isDebugBuild;
	}

	void Start () {
		// A missing menu is allowed; it is only used to disable the menu before loading.
		menuManager = FindObjectOfType<at_MenuManager>();

		// Check some things before continuing
		if (attractScene == ""){
			// Disabling here stops Update, so an empty scene name never reaches LoadScene.
			if (logging) Debug.LogError ("--- SceneAttraction [Start] : " + gameObject.name + " Attract Scene not defined. Aborting.");
			enabled = false;
		}
		
		if (attractDelay < 0 && logging) Debug.LogWarning ("--- SceneAttraction [Start] : " + gameObject.name + " Attract Delay is less than zero. Will ignore.");
		
		// Start birth time
		if (enabled) ResetBirthTime ();
	}

	// Reset the birth time
	void ResetBirthTime () {
		birthTime = Time.timeSinceLevelLoad;
 	}
 	
 	// Return the time elapsed since birth
	float Now () {
		float lifetime;
		lifetime = Time.timeSinceLevelLoad - birthTime;
		// timeSinceLevelLoad restarts at zero on a new scene; if this object survived the load,
		// the timer restarts rather than going negative.
		if (lifetime < 0)
		{
			ResetBirthTime ();
			lifetime = 0;
		}
		return lifetime;			
	}
	
	// Check time and load attract scene if time since activation is equal to specified time
	void Update () {
		// Fires every frame once the delay passes until the new scene replaces this one.
		if (Now() >= attractDelay) {
			// Time to load the attract
			if(menuManager != null) menuManager.enabled = false;
			SceneManager.LoadScene (attractScene);
		}
	}
	
}
