using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

// ------------------------------------------------------------
// ---------- CLASSES [ Unity Component Types ] ---------------

[AddComponentMenu ("Adventure Toolkit/Scene/Scene Manager")]
public class at_SceneManager : MonoBehaviour {
	
	// ---------- INSPECTOR FIELDS ----------------------------

	[Tooltip("The Menu Manager object that defines the button controls and input text to be tracked between scenes. If this is undefined, it will look for any Menu Manager object in the scene at runtime.")]
	public at_MenuManager menu;									// Menu object
	[Tooltip("Each button control that is tracked between scenes, as defined by the Menu Manager and implemented by the Options Manager. Although controls can be defined here, the full list of button controls will be populated automatically at runtime.")]
	public List<ButtonHandle> controls;							// Array of button controls, as defined by the Menu Manager
	[Tooltip("A list of text labels matching the modified text of each text control on the Menu Manager. This is automatically updated at runtime.")]
	public List<string> textState;								// Cache of text options
	[Tooltip("The Music Manager object used to manage music. If none is defined, one will be automatically created at runtime.")]
	public GameObject musicObject;								// Music object to control during game play
	[Tooltip("The Captions Manager object used to play captions. If none is defined, one will be automatically created at runtime.")]
	public GameObject captionsObject;							// Caption object
	[Tooltip("An optional texture to display over the viewport during level loading.")]
	public Texture loadingScreen;								// The Loading screen

	private at_SFXObject[] SFXObjects;							// An array of SFX objects in the scene
	private at_MusicManager musicManager;						// A link to the Music Manager in the scene
	private string nativeScene;									// SceneManager native scene
	private AsyncOperation loadingOperation;					// Loading operation object
	private bool logging;										// Logging flag, true in debug builds

	// ---------- MonoBehaviour Functions ---------------------

	void Awake() {
		// Set logging flag
		logging = Debug.isDebugBuild;
		
		// Make self persistent
		DontDestroyOnLoad (gameObject);

		// Cache the name of the scene this object is in natively
		nativeScene = SceneManager.GetActiveScene().name;
		
		// Check necessary singletons
		at_SingletonByName ours = gameObject.GetComponent<at_SingletonByName>();
		// Added before Start so duplicates carried in by later scene loads can be resolved by
		// name.
		if (ours == null) gameObject.AddComponent<at_SingletonByName>();
		// A menu found at runtime is kept single too
		if (menu == null) menu = FindObjectOfType (typeof(at_MenuManager)) as at_MenuManager;
		if (menu != null && menu.gameObject.GetComponent<at_SingletonByName>() == null) menu.gameObject.AddComponent<at_SingletonByName>();
		// Music and captions objects defined here are kept across loads like the ones Start creates
		foreach (GameObject given in new GameObject[] { musicObject, captionsObject }) {
			if (given == null) continue;
			DontDestroyOnLoad (given);
			if (given.GetComponent<at_SingletonByName>() == null) given.AddComponent<at_SingletonByName>();
		}
	}
	
	/// <summary>
	/// The controls list persists with this object across scene loads, so Start merges new menu
	/// buttons rather than rebuilding the list.
	/// </summary>
	void Start() {
		// Find menu in this scene if one is not already defined in scene manager
		if (menu == null) menu = FindObjectOfType (typeof(at_MenuManager)) as at_MenuManager;
		
		if (menu != null) {
			// Populate button controls array from menu
			for (int i = 0; i < menu.buttons.Length; i++) {

				// Create a new control handle for this button
				ButtonHandle handle = new ButtonHandle ();	
				
				// Copy current button settings to this handle
				handle.buttonLabel = menu.buttons[i].buttonLabel;
				handle.buttonPressed = menu.buttons[i].buttonPressed;
				
				// See if this control already exists in controls array
				bool exists = false;
				string searchControl = handle.buttonLabel;
				// An empty label is never matched, so every button with an empty label is appended
				// as a new control.
				if (searchControl != "") {
					for (int k = 0; k < controls.Count; k++) {
						if (controls[k].buttonLabel == searchControl) exists = true;	// control already exists			
					}
				}
				
				// Create a new control, if needed
				if (!exists) {
					// Add control
					controls.Add (handle);
				}
			}

			// Verify controls array
			for (int i = 0; i < controls.Count; i++) {
				bool foundControl = false;
				
				// Cache the control being checked
				string controlLabel = controls[i].buttonLabel;
				
				// Search buttons for a matching control and set state
				for (int k = 0; k < menu.buttons.Length; k++) {
					if (menu.buttons[k].buttonLabel == controlLabel) {
						foundControl = true;												// control found
						
						// If this is a cycle control, also set corresponding button pressed value to true
						if (controls[i].buttonAction == ButtonAction.Cycle) {
							menu.buttons[k].buttonPressed = true;
							controls[i].buttonPressed = true;
						}
					}
				}

				// If this control does not match anything in the menu, it may have to be removed from the controls array
				if (!foundControl) {
					Debug.LogWarning ("--- SceneManager [Start] : " + gameObject.name + " Control " + controlLabel + " has no corresponding button on " + menu.gameObject.name + ". Will ignore.");
					// Remove this item from the array using index value
					controls.RemoveAt (i);
					// Step back after RemoveAt so the element shifted into this index is still
					// checked.
					i--;
				}
			}
			
			// Check number of text options in menu versus textState array
			int verify = menu.text.Length - textState.Count;			// Check to see how many more indices we need
			// Grows the cache to the menu's text fields, or drops the entries past them.
			if (textState.Count != menu.text.Length) {
				// Add some indices
				for (int i = 0; i < verify; i++) {
					textState.Add ("");
				}
				if (verify < 0) textState.RemoveRange (menu.text.Length, -verify);
			}
			
			// Repopulate text state array
			for (int i = 0; i < textState.Count; i++) {
				// An empty cached entry keeps the menu's own default text.
				if (textState[i] != "") menu.text[i].defaultText = textState[i];
				
			}
			
			// Update menu reference to this scene manager 
			menu.SetSceneManager (this);
			// Keeps the menu alive across loads together with this manager; HandleSceneLoad
			// re-enables it on returning to the native scene.
			DontDestroyOnLoad (menu);
		} else {
			//  No menu.
			if (controls.Count > 0) {
				if (logging) Debug.LogWarning ("--- SceneManager [Start] : " + gameObject.name + " Menu is missing. All Controls will be ignored.");
			}
		}

		// Make sure we have some kind of music object - needed for audio processing
		if (musicObject == null) {
			// Created at runtime and marked persistent plus singleton-by-name, so returning to
			// this scene does not pile up copies.
			musicObject = new GameObject ();
			musicObject.AddComponent<at_MusicManager>();
			musicObject.name = "Scene_musicObject";
			DontDestroyOnLoad (musicObject);
			musicObject.AddComponent<at_SingletonByName>();
		}
		if (musicObject != null) musicManager = musicObject.GetComponent<at_MusicManager>();

		// Load scene captions object if undefined
		if (captionsObject == null) {
			captionsObject = new GameObject ();
			captionsObject.AddComponent<at_CaptionsManager> ();
			captionsObject.name = "Scene_captionsObject";
			DontDestroyOnLoad (captionsObject);
			captionsObject.AddComponent<at_SingletonByName>();
		}
	}

	// Lifetime self-management...
	void OnEnable () {
		// Paired subscribe and unsubscribe so a disabled or destroyed manager is not called on
		// scene load.
		SceneManager.sceneLoaded += HandleSceneLoad;
	}
	void OnDisable () {
		SceneManager.sceneLoaded -= HandleSceneLoad;
	}
	
	// Triggered when the current scene is loaded
	void HandleSceneLoad (Scene sceneLoaded, LoadSceneMode loadMode) {
		// If the menu is on, make sure it's on now that a new scene has loaded from within our scene
		if (menu != null && sceneLoaded.name == nativeScene) menu.enabled = true;
	}

	// ---------- Methods ---------------------------------

	// Simple wrapper to switch scenes
	public void SwitchScene (string sceneName) {
		// Load the typed scene
		loadingOperation = SceneManager.LoadSceneAsync (sceneName);
	}
	
	// Find a control that is defined both here and on the Menu Manager and return the index value
	int FindControl (int controlIndex) {
		int foundControl = -1;
		
		// Check index
		if (controlIndex < 0 || controlIndex > controls.Count) return foundControl;
		
		for (int i = 0; i < menu.buttons.Length; i++) {
			if (menu.buttons[i].buttonLabel == controls[controlIndex].buttonLabel) {
				foundControl = i;
				break;
			}
		}
		if (foundControl == -1 && logging) Debug.LogWarning ("--- SceneManager [FindControl] : " + gameObject.name + " could not find corresponding button for " + controls[controlIndex].buttonLabel + ". Will ignore.");
		
		return foundControl;
	}	
	
	// Find an option config given a particular option
	int FindConfig (OptionMap option) {
		int result = -1;
		
		// Scan controls for this option and, if found, return the index value
		for(int i = 0; i < controls.Count; i++) {
			if (controls[i].option == option) {
				result = i;
				break;
			}
		}
		
		return result;
	}
	
	// Find the control with matching label that is now one further along in its cycle sequence from its current value
	int CycleLabel (int controlIndex) {
		int result = -1;
		
		// Check index
		if (controlIndex < 0 || controlIndex >= controls.Count) return result;
		
		// The current label must appear in labelNames; e.g. names A, B, C with label C gives 0,
		// wrapping to the start.
		for (int i = 0; i < controls[controlIndex].labelNames.Length; i++) {
			if (controls[controlIndex].labelNames[i] == controls[controlIndex].buttonLabel) {
				// Found myself. Check to see if I'm at the end of the cycle
				if (i < controls[controlIndex].labelNames.Length - 1) result = i + 1;
				else result = 0;
				break;
			}
		}
		
		return result;
	}

	// Perform processing required when the Menu Object has updated button data
	public void MenuUpdate () {		
		// Handles are resolved to indices once per call; -1 means no control has that option.
		AudioSource audio = menu.GetComponent<AudioSource>();
		int audioID = FindConfig (OptionMap.SFX);
		int musicID = FindConfig (OptionMap.Music);
		int voiceID = FindConfig (OptionMap.Voice);
		int interfaceID = FindConfig (OptionMap.Interface);
		int movieID = FindConfig (OptionMap.Movie);
		int captionID = FindConfig (OptionMap.Captions);
		
		// Update text states
		for (int i = 0; i < textState.Count && i < menu.text.Length; i++) {
			textState[i] = menu.text[i].modifiedText;
		}

		// Check all controls
		for (int i = 0; i < controls.Count; i++) {
			// FindControl returns -1 when the button is gone, and that control is ignored.
			int controlIndex = FindControl (i);
			if (controlIndex == -1) continue;
			
			// See if states are different
			if (controls[i].buttonPressed != menu.buttons[controlIndex].buttonPressed) {
				// Menu button state changed. Update scene manager.
				controls[i].buttonPressed = menu.buttons[controlIndex].buttonPressed;
				
				// Play sound, if any
				if (audio != null && audio.clip != null) audio.Play ();
				
				// Check for cyclic behavior
				if (controls[i].buttonAction == ButtonAction.Cycle && controls[i].buttonPressed == false) {
					// This is a cycle. Go through the sequence and update this button, and the Menu object button
					controls[i].buttonPressed = true;								// Always pressed
					// The next label replaces the control label, so the menu button and controls
					// keep the same name for later lookups.
					if (CycleLabel (i) > -1) controls [i].buttonLabel = controls[i].labelNames[CycleLabel (i)];	// Send it!
					else if (logging) Debug.LogWarning ("--- SceneManager [MenuUpdate] : " + gameObject.name + " cycle button control " + controls[i].buttonLabel + " was not found. Suggest ensuring that the controls array matches the buttons array from the Menu Manager. Will ignore.");
					
					// Now update the button on the menu
					menu.buttons[controlIndex].buttonLabel = controls[i].buttonLabel;
					menu.buttons[controlIndex].buttonAltLabel = controls[i].buttonLabel;
					menu.buttons[controlIndex].buttonPressed = controls[i].buttonPressed;
				}
					
				// Take action
				if (controls[i].buttonPressed == true) {
					switch (controls[i].buttonAction) {
					case (ButtonAction.QuitGame):
						Application.Quit ();
						break;
					case (ButtonAction.LoadLevel):
						if (controlIndex > -1) {
							at_MenuManager.MenuButton b = menu.buttons[controlIndex];
						
							// Reset conditional control button if they were pressed AND we are loading a scene
							while (b != null) {
								// Walks the conditional display chain, clearing each linked button
								// and refreshing via a recursive MenuUpdate before the scene
								// loads.
								if (b.conditionalDisplay && menu.buttons[controlIndex].buttonPressed) {
									menu.buttons[b.displayButton].buttonPressed = false;
									b.buttonPressed = false;
								} else b.buttonPressed = false;
								
								// Update menu buttons for display update if there are more
								MenuUpdate ();

								// See if this control has more control buttons
								if (b.conditionalDisplay) b = menu.buttons[b.displayButton];
								else b = null;			// No more conditions, break out of loop
							}
							
							// Load the typed scene
							if (controls[i].levelName != "" && Application.CanStreamedLevelBeLoaded (controls[i].levelName)) {
								// Kill menu manager to prevent erroneous audio
								menu.enabled = false;
								SwitchScene (controls[i].levelName);
							}
						}
						break;
					}
				}
			}
		}
		
		// Control members
		if (audio != null && audioID > -1) {
			// Enable audio source, if not defined as interface or SFX
			if (interfaceID < 0) audio.mute = controls[audioID].buttonPressed;
			
			// Mute all SFX
			if (voiceID < 0 && interfaceID < 0 && movieID < 0) MuteSFX (controls[audioID].buttonPressed); 
			else MuteSFX(controls[audioID].buttonPressed, at_SFXObject.SoundType.SFX);
		}
		
		// Control music
		if (musicManager != null && musicID > -1) {
			// Music is muted both on the manager and on SFX objects tagged as music.
			musicManager.MuteAudio (controls[musicID].buttonPressed);
			// Mute all music SFX
			MuteSFX (controls[musicID].buttonPressed, at_SFXObject.SoundType.Music);
		}
		
		// Control voice audio
		if (voiceID > -1) {
			MuteSFX (controls[voiceID].buttonPressed, at_SFXObject.SoundType.Voice);
		}
		
		// Control interface audio
		if (interfaceID > -1) {
			if (audio != null) audio.mute = controls[interfaceID].buttonPressed;
			MuteSFX (controls[interfaceID].buttonPressed, at_SFXObject.SoundType.Interface);
		}
		
		// Control movie audio
		if (movieID > -1) {
			MuteSFX (controls[movieID].buttonPressed, at_SFXObject.SoundType.Movie);
		}
		
		// Control captions
		if (captionsObject != null && captionID > -1) {
			captionsObject.GetComponent<at_CaptionsManager>().captionsMuted = controls[captionID].buttonPressed;
		}
		
	}
		
	// See if the SceneManager has an Option, given an Option name
	public bool HasOption (string optName) {
		bool found = false;
		
		// Check everything
		if (menu != null && optName != "") {
			for (int i = 0; i < controls.Count; i++) {
				if (controls[i].buttonLabel == optName) {
					found = true;
					break;
				}
			
			}
		}
		
		return found;
	}
	
	// Return the option state, given an option name
	public bool GetOptionState (string optName) {
		bool option = false;	// false by default (options are disabled by default)
		
		// Check everything
		if (menu != null && optName != "") {
			// Check the buttons in the menu manager that we have labeled
			for (int i = 0; i < controls.Count; i++) {
				if (controls[i].buttonLabel == optName) {
					// Cycle controls always report enabled; their meaning is carried by the
					// current label.
					if (controls[i].buttonAction == ButtonAction.Cycle) option = true;
					else option = controls[i].buttonPressed;
					break;	// Leave loop
				}
			}
		}
		
		return option;
	}
	
	// Allow objects to pass their custom object configuration information to this object during Flicker, Respawn or Spawn processing
	// Each object that wants to use custom game configuration options as defined by the Menu Manager must call this method during
	// Flicker, Respawn or Spawn processing. Objects that don't register will override the global audio configuration and will
	// always be unaffected by audio options.
	public void RegisterSFX (at_SFXObject source) {
		int sfxID = -1;	
	
		// Check object SFX type
		if (FindConfig (OptionMap.Voice) > -1 || FindConfig (OptionMap.Interface) > -1 || FindConfig (OptionMap.Movie) > -1) {
			// This game has movie, voice or interface options, so look for the appropriate SFX ID
			switch (source.soundType) {
			case at_SFXObject.SoundType.SFX:
				sfxID = FindConfig (OptionMap.SFX);
				break;
			case at_SFXObject.SoundType.Voice:
				sfxID = FindConfig (OptionMap.Voice);
				break;
			case at_SFXObject.SoundType.Interface:
				sfxID = FindConfig (OptionMap.Interface);
				break;
			case at_SFXObject.SoundType.Movie:
				sfxID = FindConfig (OptionMap.Movie);
				break;
			}
		} else sfxID = FindConfig (OptionMap.SFX);
				
		// Find music option if that's what we are
		if (source.soundType == at_SFXObject.SoundType.Music) sfxID = FindConfig (OptionMap.Music);
		
		// Now that we have our ID, see it it's -1 or not
		if (sfxID > -1) source.Mute (controls[sfxID].buttonPressed);
		else {
			// It is -1, so give my effects back to me
			if (logging) Debug.LogWarning ("--- SceneManager [RegisterSFX] : " + gameObject.name + " sfx control is missing on " + source.gameObject.name + " registration. Ensure there is one control button set to toggle the SFX option. Will ignore.");
			
		}
	}
	
	// Mute all sfx objects
	void MuteSFX (bool mute) {
		// Searched afresh each call so objects spawned since the last call are included.
		SFXObjects = FindObjectsOfType (typeof(at_SFXObject)) as at_SFXObject[];
		
		if (SFXObjects.Length > 0) {
			foreach (at_SFXObject sfx in SFXObjects) {
				sfx.Mute (mute);
			}			
		}
	}
	
	// Mute all sfx objects of the given sound type
	void MuteSFX (bool mute, at_SFXObject.SoundType type) {	
		SFXObjects = FindObjectsOfType (typeof(at_SFXObject)) as at_SFXObject[];

		if (SFXObjects.Length > 0) {
			foreach (at_SFXObject sfx in SFXObjects) {
				if (sfx.soundType == type) sfx.Mute (mute);
			}			
		}
	}
	
	// Draw the loading screen, if defined, during load
	void OnGUI () {
		// Drawn only while an async load started by SwitchScene is in progress.
		if (loadingOperation != null && !loadingOperation.isDone && loadingScreen != null) {
			GUI.DrawTexture(new Rect(0,0,Screen.width, Screen.height), loadingScreen);
		}
	}
	
	// ---------- Enumerators ------------------------------

	public enum ButtonAction {
		Toggle,					// Default, single-state toggle
		Cycle,					// Cycling toggle with multiple states
		LoadLevel,				// Level load
		QuitGame				// Quit 
	}
	
	public enum OptionMap {
		NoOption,				// Default
		SFX,					// Sounds FX toggle
		Music,					// Music toggle
		Voice,					// Voice toggle
		Interface,				// Interface toggle
		Movie,					// Movie toggle (audio)
		Captions,				// Close captions toggle
		Custom					// A custom toggle that will be referred to by label
	}
	
	// ---------- CLASSES [ Custom Types ] -----------------------
	
	// Class describes the control button or text behavior
	[System.Serializable]
	public class ButtonHandle {
		[Tooltip("The name of the button control. This label must match that of the button control on the Menu Manager.")]
		public string buttonLabel;	    						// the button control name
		[Tooltip("The current toggle state of the button control, as automatically relayed by the Menu Manager.")]
		public bool buttonPressed;				    			// the corresponding state of the button on menu, kept in synch
		[Tooltip("The button action type associated with this control.")]
		public ButtonAction buttonAction;	    				// what action to take when button is pressed
		[Tooltip("A list of button label names that will be cycled through if Button Action is Cycle. Option Managers in scene can expect to only find the selected label, and that Option Enabled value will always be true.")]
		public string[] labelNames;								// if action is cycle, this array will store the cycling sequence
		[Tooltip("The name of the scene to load, if Button Action is Load Level. This scene must be included in the Build Settings scene list to be available for loading.")]
		public string levelName;								// if action is level load, this is the level name to load
		[Tooltip("The option type this control represents. Menu sound effect, music, voice, interface, movie audio and captions options are available by default. Custom options can be implemented as button controls that the Options Manager refers to by label name.")]
		public OptionMap option;								// option to communicate when button is pressed
	}
}
