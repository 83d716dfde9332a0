using UnityEngine;

// Print messages to the editor console and log file when a
// game object is active or to indicate the point when
// it transitions from inactive to active states. Can be useful
// for debugging or can function as an in-game narrative script.
[AddComponentMenu("Adventure Toolkit/Interaction/Log Trigger")]
public class at_LogTrigger : MonoBehaviour
{
	[Tooltip("Text to print to the editor console and log file when this tool is activated.")]
	public string logString;
	[Tooltip("Text to print when this tool is deactivated.")]
	public string logOnDeactivate;
	[Tooltip("If true, print the time in seconds since level load as a prefix to the Log String.")]
	public bool timeStamp;
	[Tooltip("If true, check for conditions to print the Log String each frame.")]
	public bool continuousLogging;
	[Tooltip("If true, only print the Log String when the activation state of this tool changes. This can be useful if Continuous Logging is true.")]
	public bool logChangeOnly;
	
	// Whether component should generate debug messages
	bool logging;
	
	// Whether the game object this component is attached to is currently active
	bool activeState;
	
	void Awake()
	{
		logging = Debug.isDebugBuild;
	}
	
	// If game object is activated, check whether logString is defined, send output
	void OnEnable()
	{
		// The activeState flag makes each enable and disable pair log exactly once, even if Unity
		// repeats the callback.
		if (activeState) return; // Ignore duplicate event calls for active state
		activeState = true;
		if (logString == "") return;
		
		DoLog(logString, timeStamp);
	}
	
	// If game object is deactivated, check whether logOnDeactivate is defined, send output
	void OnDisable()
	{
		if (!activeState) return; // Ignore duplicate event calls for inactive state
		activeState = false;
		if (logOnDeactivate == "") return;
		
		DoLog(logOnDeactivate, timeStamp);
	}
	
	void Start()
	{
		if ((logString == "") && (logOnDeactivate == ""))
		{
			if (logging) Debug.LogError("--- LogTrigger [Start] : " + name + " both Log String and Log On Deactivate are empty. Aborting.");
			enabled = false;
		}
		
		// Set the initial state if this occurs after onEnable
		activeState = gameObject.activeSelf;
	}
	
	// If continually logging, log each frame if change events are off
	void Update()
	{
		// With logChangeOnly set, only the enable and disable messages are written and no
		// per-frame output happens.
		if (!continuousLogging || logChangeOnly) return; // Ignore update calls
		
		DoLog(logString, timeStamp);
	}
	
	// If timestamp is true, indicate the level file time in seconds
	void DoLog(string logText, bool timeStamp)
	{
		string output = logText;
		
		if (timeStamp)
		{
			// Rounds to milliseconds, so 3.14159 seconds shows as "[3.142s] ".
			output = "[" + (Mathf.Round(Time.timeSinceLevelLoad * 1000.0f) / 1000.0f) + "s] " + output;
		}
		
		Debug.Log(output);
	}
}
