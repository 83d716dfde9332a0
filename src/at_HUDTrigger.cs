using UnityEngine;

// Utility to trigger a HUD Manager's HUD texture. Can trigger so that
// textures display instantly or via fade.
// Works with HUD Manager; requires a HUD Manager object to be specified in
// the Editor. HUD Triggers call the HUD Manager, which manipulates a texture
// via the OnGUI function.
[AddComponentMenu("Adventure Toolkit/Interaction/HUD Trigger")]
public class at_HUDTrigger : MonoBehaviour
{
	[Tooltip("The HUD Manager object to call when this HUD Item is triggered.")]
	public GameObject hudManager;
	[Tooltip("The index of the HUD Manager's HUD Texture element to display. Like all arrays, the first element has an index of zero.")]
	public int hudItem;
	[Tooltip("If true, perform the fade on this HUD Item as specified on the HUD Manager. If false, display of the HUD Item instantly.")]
	public bool hudFade;
	[Tooltip("If true, perform the fade in reverse.")]
	public bool reverseFade;
	[Tooltip("If true, will deactivate this game object upon trigger and repeat upon re-activation. If false, will disable this component instead.")]
	public bool resetOnTrigger;
	
	// Whether component should generate debug messages
	bool logging;
	
	// Whether Start has fired the first trigger; later ones fire through OnEnable
	bool started;
	
	// Set by DoTrigger; Update deactivates the object, which cannot be done while it is being activated
	bool reset;
	
	void Awake()
	{
		logging = Debug.isDebugBuild;
	}
	
	void OnEnable()
	{
		// The enabled check keeps a trigger disabled by Start's validation from firing when its
		// object is reactivated.
		if ((resetOnTrigger) && (enabled) && (started)) DoTrigger();
	}
	
	void Update()
	{
		if (reset)
		{
			reset = false;
			gameObject.SetActive(false);
		}
	}
	
	void Start()
	{
		// Ensure HUD Manager is valid
		if (hudManager == null)
		{
			if (logging) Debug.LogError("--- HUDTrigger [Start] : " + name + " HUD Manager is missing. Aborting.");
			enabled = false;
		} else if (hudManager.GetComponent<at_HUDManager>() == null)
		{
			if (logging) Debug.LogError("--- HUDTrigger [Start] : " + name + " HUD Manager reference has no HUD Manager component attached. Aborting.");
			enabled = false;
		}
		
		if ((reverseFade) && !hudFade)
		{
			if (logging) Debug.LogWarning("--- HUDTrigger [Start] : " + name + " set to Reverse Fade, but HUD Fade is false. Will ignore.");
		}
		
		// Fires once at startup; DoTrigger then turns off this component or its object, so it only
		// fires again through OnEnable.
		started = true;
		if (enabled) DoTrigger();
	}

	// Access the HUD Manager via reference, then send the Fade Trigger event
	void DoTrigger()
	{
		// Send the HUD info to the HUD Manager
		if (hudManager != null)
		{
			at_HUDManager hud = hudManager.GetComponent<at_HUDManager>();
			if (hud != null)
			{
				if (hudFade)
					hud.RequestHUDFade(hudItem, reverseFade);
				else
					hud.RequestHUDStep(hudItem);
				
				// Disable this component or the whole game object
				if (resetOnTrigger)
					reset = true;
				else
					enabled = false;
			}
		}
	}
}
