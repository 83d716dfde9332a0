using UnityEngine;

/// <summary>
/// Each entry is checked on its own every frame, so several entries may drive the same object and
/// the last one evaluated in the array wins that frame.
/// </summary>
[AddComponentMenu ("Adventure Toolkit/Event/Input Relay")]
public class at_InputRelay : MonoBehaviour
{

	///
	/// PROPERTIES
	/// 

	[Tooltip ("The inputs to check each frame.")]
	public InputPair[] inputs;

	///
	/// PRIVATE AND LOCAL
	/// 

	private bool logging;

	///
	/// MONOBEHAVIOUR METHODS
	/// 

	// Cache the logging state for performance
	private void Awake ()
			{
			// Every warning and error in this component is gated on this flag, so a non-debug
			// build reports nothing and silently skips bad entries.
			logging = Debug.isDebugBuild;
			}

	// Start is called just before any of the Update methods is called the first time.
	private void Start ()
			{
			// Start assumes inputs is assigned; a null array throws here, and an empty array
			// simply does nothing.
			for (int index = 0; index < inputs.Length; index ++)
					{

					// if the input name for this object is empty
					if (inputs [index].buttonName == "" && logging)
							{
							// An empty name is only reported here; Update is what skips it, by the
							// same empty-string test.
							Debug.LogWarning ("--- InputRelay [Start] : " + gameObject.name + " Input at index " + index + " Input String is empty. Use valid Input axis names, found under Edit -> Project Settings -> Input. Will ignore.");
							}

					// if the target object for this input is missing
					if (inputs [index].objectToActivate == null && logging)
							{
							// A missing target is not cleared, so the entry stays and Update skips
							// it every frame.
							Debug.LogWarning ("--- InputRelay [Start] : " + gameObject.name + " Input " + inputs [index].buttonName + " Object To Activate missing. Will ignore.");
							}

					// if both deactivate on release and fires on first press only are set
					if (inputs [index].deactivateOnRelease && inputs [index].firstPressOnly && logging)
							{
							// With both flags set, the object switches on in the press frame and
							// off again in the next frame the button is not newly pressed, even
							// while it is still held.
							Debug.LogWarning ("--- InputRelay [Start] : " + gameObject.name + " will only allow a single tick of activation on the target object for Input " + inputs [index].buttonName + " because it is set both to DeactivateOnRelease and to activate with FirstPressOnly. Suggest setting FirstPressOnly to false. Will continue.");
							}

					// if we are using virtual buttons for this input
					if (inputs [index].useVirtualButtons)
							{
							// locally determine if the button is currently pressed
							// will error if the virtual button is not set up correctly
							try
									{
									// the result is not needed, the call only validates the button name
									Input.GetButtonUp (inputs [index].buttonName);
									}
							catch
									{
									// if logging is enabled, log the error
									if (logging)
											{
											// Blanking the name is what disables the entry,
											// because Update skips any input whose name is empty.
											Debug.LogError ("--- InputRelay [Start] : " + gameObject.name + " Input " + inputs [index].buttonName + " appears to be misconfigured for use with button mapping. Ensure it is configured and valid before using, under Edit -> Project Settings -> Input. Will ignore this input.");
											}

									// discard this input
									inputs [index].buttonName = "";
									}
							}
					// if we are NOT using virtual buttons for this input
					else
							{
							// locally determine if the button is currently pressed
							// will error if the virtual button is not set up correctly
							try
									{
									// the result is not needed, the call only validates the key name
									Input.GetKeyUp (inputs [index].buttonName);
									}
							catch
									{
									// if logging is enabled, log the error
									if (logging)
											{
											// As above, an empty name is the marker that excludes
											// this entry from every later Update.
											Debug.LogError ("--- InputRelay [Start] : " + gameObject.name + " Input " + inputs [index].buttonName + " appears to be misconfugred for use with key mapping. Keyboard letters should be lowercase. Examples can be found under Edit -> Project Settings -> Input. Will ignore this input.");
											}

									// discard this input
									inputs [index].buttonName = "";
									}
							}
					}
			}

	// Update is called once per frame
	private void Update ()
			{
			// iterate through each input tuple
			foreach (InputPair input in inputs)
					{
					// if there is no target object configured, or no input name, get out
					if (input.objectToActivate == null || input.buttonName == "")
							{
							// Entries that failed validation in Start reach this point with an
							// empty name and are skipped.
							continue;
							}

					// if we are using virtual buttons for this input
					if (input.useVirtualButtons)
							{
							// locally determine if the button is currently pressed
							// will error if the virtual button is not set up correctly
							try
									{
									// if firstPressOnly is not set and the associated virtual button is down
									if (input.firstPressOnly == false && Input.GetButton (input.buttonName))
											{
											// then activate the specified object
											input.objectToActivate.SetActive (true);
											}
									// otherwise if firstPressOnly is set, and the associated virtual button was just pressed this frame
									else if (input.firstPressOnly && Input.GetButtonDown (input.buttonName))
											{
											// then activate the specified object
											input.objectToActivate.SetActive (true);
											}
									// otherwise if deactivateOnRelease is set
									else if (input.deactivateOnRelease)
											{
											// then deactivate the specified object
											input.objectToActivate.SetActive (false);
											}
									}
							catch
									{
									}
							}
					// if we are NOT using virtual buttons for this input
					else
							{
							// locally determine if the button is currently pressed
							// will error if the button is not set up correctly
							try
									{
									// if firstPressOnly is not set and the associated key is down
									if (input.firstPressOnly == false && Input.GetKey (input.buttonName))
											{
											// then activate the specified object
											input.objectToActivate.SetActive (true);
											}
									// otherwise if firstPressOnly is set, and the associated key was just pressed this frame
									else if (input.firstPressOnly && Input.GetKeyDown (input.buttonName))
											{
											// then activate the specified object
											input.objectToActivate.SetActive (true);
											}
									// otherwise if deactivateOnRelease is set
									else if (input.deactivateOnRelease)
											{
											// then deactivate the specified object
											input.objectToActivate.SetActive (false);
											}
									}
							catch
									{
									}
							}
					}
			}

	// this class is used to define tuples consisting of:
	// The name of a button or key to be evaluated by this tool
	// The object to be activated upon detection of that button's down stroke, or key's presss
	// Optionally whether that object is deactivated when the button or key is not held
	[System.Serializable]
	public class InputPair
			{
			/// <summary>
			/// Start blanks this name when the lookup throws, which permanently disables the entry
			/// for this component's lifetime.
			/// </summary>
			[Tooltip ("The name of the button or key to check. If using virtual buttons, ensure it is configured and valid before using, under Edit -> Project Settings -> Input.")]
			public string buttonName;
			
			[Tooltip ("The object to activate upon detection of the button or key down.")]
			public GameObject objectToActivate;
			
			[Tooltip ("If true, will deactivate the object upon detection of the button or key up.")]
			public bool deactivateOnRelease;
			
			[Tooltip ("If true, will only consider the first press of the button or key.")]
			public bool firstPressOnly;
			
			/// <summary>
			/// Defaults to true, so a new entry reads through the Input Manager unless this is
			/// cleared.
			/// </summary>
			[Tooltip ("If true, will use the preconfigured Axes found in the Input Manager. Ensure it is configured and valid before using, under Edit -> Project Settings -> Input.")]
			public bool useVirtualButtons = true;
			}
	}
