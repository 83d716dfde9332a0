using UnityEngine;

// ------------------------------------------------------------
// ---------- CLASSES [ Unity Component Types ] ---------------

[AddComponentMenu ("Adventure Toolkit/Scene/Options Manager")]
public class at_OptionsManager : MonoBehaviour {
	
	// ---------- INSPECTOR FIELDS ----------------------------

	[Tooltip("The options available in this scene, as defined by trigger system objects that are destroyed based on a toggle control defined in the Menu Manager.")]
	public OptionConfig[] options;
	
	private at_SceneManager sceneManager;						// A link to the SceneManager object
	
	private bool logging;										// Logging flag, true in debug builds

	// ---------- MonoBehaviour Functions ---------------------
	
	void Awake () {
		// Set logging flag
		logging = Debug.isDebugBuild;
	}

	void Start () {
		// An empty array only logs here; Update then returns at once every frame because its
		// length check comes first.
		if (options.Length < 1 && logging) Debug.LogWarning ("--- OptionsManager [Start] : " + gameObject.name + " Options array is empty. Will ignore.");
	
		// Find scene manager in this scene
		sceneManager = FindObjectOfType (typeof(at_SceneManager)) as at_SceneManager;
		// Without a scene manager the component disables itself, so no option is ever read and
		// nothing listed in any option is destroyed.
		if (sceneManager == null) {
			if (logging) Debug.LogError ("--- OptionsManager [Start] : " + gameObject.name + " cannot find valid scene manager. Aborting.");
			enabled = false;
			return;
		}
		
		// Check labels
		for (int i = 0; i < options.Length; i++) {
			// A label with no matching control keeps the optionEnabled value set in the Inspector,
			// since GetOptions skips it.
			if (!sceneManager.HasOption(options[i].optionLabel) && logging)
				Debug.LogWarning ("--- OptionsManager [Start] : " + gameObject.name + " Option " + options[i].optionLabel + " has no matching control found on Scene Manager " + sceneManager.gameObject.name + ". Will use off value for this option.");
		}
	}

	/// <summary>
	/// Work is deferred to the first Update so the scene manager's Start, which builds its controls
	/// list from the menu, has run before options are read.
	/// </summary>
	void Update () {
		if (options.Length <= 0 || sceneManager == null) return;
		
		// See if any of the Options should destroy their parts based on saved settings
		GetOptions ();
		// Runs once, then the component disables itself; later menu changes do not destroy
		// anything further in this scene.
		DoOptions ();
		
		// Disable self
		enabled = false;
		return;
	}

	// ---------- Methods ---------------------------------

	// Check all options for trigger status defined by the Scene Manager Option Map.
	void GetOptions () {
		// Check option states
		for (int i = 0; i < options.Length; i++) {
			// Cycle controls always report true, so an option tied to a cycle label is enabled
			// whenever that label is the current one.
			if (sceneManager.HasOption (options[i].optionLabel)) options[i].optionEnabled = sceneManager.GetOptionState (options[i].optionLabel);
		}		
	}

	// Check option state and destroy objects that are no longer needed.
	void DoOptions () {
		for (int i = 0; i < options.Length; i++) {
			// Check state of this option
			if (options[i].optionEnabled) {
				// Destroy objects tagged with on option
				if (options[i].optionOnDestroy.Length > 0) {
					// Destroy takes effect at the end of the frame; a null entry in either list is
					// passed straight to Destroy.
					for (int j = 0; j < options[i].optionOnDestroy.Length; j++) 
						Destroy (options[i].optionOnDestroy[j]);
				}
			} else {
				// Destroy objects tagged with off option
				if (options[i].optionOffDestroy.Length > 0) {
					for (int j = 0; j < options[i].optionOffDestroy.Length; j++) 
						Destroy (options[i].optionOffDestroy[j]);
				}
			}
		}
	}

	// ---------- CLASSES [ Custom Types ] -----------------------

	[System.Serializable]
	public class OptionConfig {
		[Tooltip("The matching label to a button control on the Menu Manager that dictates the enabled state of this option. If the button control is toggled on, this option is considered enabled.")]
		public string optionLabel;									// Text label equal to the matching control name of interest.
		[Tooltip("The current enabled state of this option. This is automatically reconfigured at runtime.")]
		public bool optionEnabled;									// The current state of this option, either enabled or disabled
		[Tooltip("A list of objects to destroy if this option is enabled.")]
		public GameObject[] optionOnDestroy;						// A list of objects to destroy if the option is enabled
		[Tooltip("A list of objects to destroy if this option is disabled.")]
		public GameObject[] optionOffDestroy;						// A list of objects to destroy if the option is disabled
	}
}
