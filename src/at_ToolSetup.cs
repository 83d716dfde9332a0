/*
 * Writes one value into a public field of another script, by reflection, once Setup Delay seconds
 * have passed since activation. Start checks that Tool has a field named Property Name whose type
 * fits Property Type, and disables this component otherwise. OnEnable restarts the countdown and,
 * when Find Input By Name is set, looks up the input object by name. Update counts down, then
 * calls DoSetup, which sets the field from the input matching Property Type. Afterwards the object
 * is deactivated, so the next activation repeats the setup, or this component is disabled.
 */
using UnityEngine;

// Event - Tool Setup
// This component is a general purpose method to set up another component upon activation.

[AddComponentMenu("Adventure Toolkit/Event/Tool Setup")]
public class at_ToolSetup : MonoBehaviour {
	[Tooltip("The time in seconds from the time this tool is activated until the setup is performed.")]
	public float setupDelay;
	[Tooltip("The MonoBehavior script tool that will be set up according to given Property Name, Type and relevant Input. Note that changing values of tool properties as runtime may cause unexpected results.")]
	public MonoBehaviour tool;
	[Tooltip("The name of the property to be set up. Note that property names will begin with a lower case letter, and there will be no spaces in the name.")]
	public string propertyName;
	[Tooltip("The type of value to be passed to the property as input. The appropriate input field below should be populated. Note that all other input values will be ignored.")]
	public PropType propertyType;
	[Tooltip("If Property Type is Boolean, this value will be passed to the Tool.")]
	public bool boolInput;
	[Tooltip("If Property Type is Integer, this value will be passed to the Tool. Note that this will also work with Enum properties, seen as pull down lists just like Property Type, where the first element is zero.")]
	public int intInput;
	[Tooltip("If Property Type is Float, this value will be passed to the Tool.")]
	public float floatInput;
	[Tooltip("If Property Type is String, this value will be passed to the Tool.")]
	public string stringInput;
	[Tooltip("If Property Type is Game Object, this value will be passed to the Tool. Note you are allowed to pass an empty Game Object reference value.")]
	public GameObject gameObjectInput;
	[Tooltip("If Property Type is Script, this value will be passed to the Tool.")]
	public MonoBehaviour scriptInput;
	[Tooltip("If true, and Property Type is either Game Object or Script, the proper input field will be populated by the game object with the unique name indicated by Input Name.")]
	public bool findInputByName;
	[Tooltip("The unique name of the Game Object that is to be used as Game Object Input, or that contains the script to be used as Script Input.")]
	public string inputName;
	[Tooltip("If true, this game object will be deactivated and ready for re-activation. If false, this tool will be disabled instead.")]
	public bool resetOnComplete;
	
	/// <summary>
	/// Unity saves the selection as its integer, so reordering these members changes existing
	/// settings.
	/// </summary>
	public enum PropType { Boolean, Integer, Float, String, GameObject, Script }
	
	/// <summary>
	/// Seconds left before DoSetup runs. OnEnable sets it and Update lowers it.
	/// </summary>
	private float timer;
	private bool logging; // Debug only
	
	// Setup
	void Awake()
	{
		logging = Debug.isDebugBuild;
	}
	
	// Setup
	void Start()
	{
		// Determine if property name can accept given property type.
		if(tool == null)
		{
			if(logging) Debug.LogError("--- ToolSetup [Start] : " +gameObject.name+ " Tool not found. Aborting.");
			enabled = false;
		}
		else
		{
			// Type.GetField with only a name finds public fields, instance or static. Private
			// serialized fields and C# properties are not found.
			if(propertyName == "" || tool.GetType().GetField(propertyName) == null)
			{
				if(logging) Debug.LogError("--- ToolSetup [Start] : " +gameObject.name+ " Tool " +tool.name+ " Property Name not found. Aborting.");
				enabled = false;
			}
			else
			{
				bool ok = true;
				switch(propertyType)
				{
				// Types must be equal, so only a bool field passes.
				case PropType.Boolean: if(tool.GetType().GetField(propertyName).FieldType != boolInput.GetType()) ok = false; break;
				case PropType.Integer: 
					// Integer also accepts enum fields. propertyType is an enum, so its type's
					// BaseType is System.Enum, the same BaseType every enum field type has.
					// Example: a field of type PropType passes, while a long field fails both
					// tests.
					if(tool.GetType().GetField(propertyName).FieldType != intInput.GetType() && tool.GetType().GetField(propertyName).FieldType.BaseType != propertyType.GetType().BaseType) ok = false; 
					break;
				case PropType.Float: if(tool.GetType().GetField(propertyName).FieldType != floatInput.GetType()) ok = false; break;
				case PropType.String: if(tool.GetType().GetField(propertyName).FieldType != stringInput.GetType()) ok = false; break;
				// The field must be declared exactly as GameObject; a field typed as Object or
				// Component fails.
				case PropType.GameObject: if(tool.GetType().GetField(propertyName).FieldType != typeof(GameObject)) ok = false; break;
				// The field must take the runtime type of the Script Input, so a field of a base
				// type such as MonoBehaviour also fits. A missing Script Input fails.
				case PropType.Script: if(scriptInput == null || !tool.GetType().GetField(propertyName).FieldType.IsAssignableFrom(scriptInput.GetType())) ok = false; break;
				}
				if(!ok)
				{
					if(logging) Debug.LogError("--- ToolSetup [Start] : " +gameObject.name+ " Tool " +tool.name+ " Property Name " +propertyName+ " type does not match Property Type " +propertyType+ ". Aborting.");
					enabled = false;
				}
			}
		}
		
		// OnEnable runs before Start on first activation, so the first lookup by name has already
		// happened when these checks run. An empty Input Name here disables the component before
		// any Update.
		if(findInputByName)
		{
			if(propertyType != PropType.GameObject && propertyType != PropType.Script)
			{
				if(logging) Debug.LogWarning("--- ToolSetup [Start] : " +gameObject.name+ " is set to Find Input By Name, but Property Type is not set to Game Object or Script. Will ignore.");
			}
			else if(inputName == "")
			{
				if(logging) Debug.LogError("--- ToolSetup [Start] : " +gameObject.name+ " is set to Find Input By Name, but Input Name is empty. Aborting.");
				enabled = false;
			}
		}
	}

	// Setup state when activated
	void OnEnable()
	{
		// Example: with setupDelay 0.5 at 60 frames per second, the timer reaches zero after about
		// 30 frames and setup runs on the next Update. A delay of zero or less sets up on the
		// first Update.
		timer = setupDelay;
		
		// Find the input by name upon activation
		if(findInputByName)
		{
			if(inputName != "")
			{
				// GameObject.Find returns only active objects, and the first match if names
				// repeat; a miss leaves the input null, which is then passed on. A script is the
				// object's first one of the type the property takes.
				GameObject newInput = GameObject.Find(inputName);
				// Tool can still be null here, because OnEnable runs before Start's checks.
				System.Reflection.FieldInfo field = tool != null ? tool.GetType().GetField(propertyName) : null;
				
				if(propertyType == PropType.GameObject) gameObjectInput = newInput;
				else if(propertyType == PropType.Script) scriptInput = newInput != null ? newInput.GetComponent(field != null && typeof(MonoBehaviour).IsAssignableFrom(field.FieldType) ? field.FieldType : typeof(MonoBehaviour)) as MonoBehaviour : null;
			}
		}
	}
	
	// Process
	void Update()
	{
		if(timer > 0f) timer -= Time.deltaTime;
		else
		{
			DoSetup(); // do setup ONLY once!
			// Deactivation makes the next activation run OnEnable again, which restarts the timer
			// and repeats the lookup. Disabling only this component stops Update without resetting
			// the timer.
			if(resetOnComplete) gameObject.SetActive(false);
			else enabled = false;
		}
	}
	
	// Perform the required setup to Tool
	void DoSetup()
	{
		// Repeats Start's existence checks in case Tool has been destroyed since. The type match
		// is not checked again here.
		if(tool == null || propertyName == "" || tool.GetType().GetField(propertyName) == null) return;
		else
		{
			switch(propertyType)
			{
			case PropType.Boolean: tool.GetType().GetField(propertyName).SetValue(tool, boolInput); break;
			case PropType.Integer: tool.GetType().GetField(propertyName).SetValue(tool, intInput); break;
			case PropType.Float: tool.GetType().GetField(propertyName).SetValue(tool, floatInput); break;
			case PropType.String: tool.GetType().GetField(propertyName).SetValue(tool, stringInput); break;
			case PropType.GameObject: tool.GetType().GetField(propertyName).SetValue(tool, gameObjectInput); break;
			case PropType.Script: tool.GetType().GetField(propertyName).SetValue(tool, scriptInput); break;
			}
		}
	}
	
}
