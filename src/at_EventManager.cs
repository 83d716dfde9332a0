using UnityEngine;
using System.Collections.Generic;

/* Central manager for the trigger of events, which are expressed as </GameObject> and </MonoBehaviour> activation and deactivation.
 * Notes:
 * 	Useful for triggering cutscenes, intro and exit scenes, and level resets.
 * 
 * >> Current decisions of design:
 * 	If an object is listed for both activate and deactivate in one step, the deactivate will catch.
 * 	If an event step is defined with neither objects nor scripts, this trigger step is ignored.
*/

[AddComponentMenu("Adventure Toolkit/Event/Event Manager")]
public class at_EventManager : MonoBehaviour
{
	/// <summary>
	/// One numbered event; its index in eventSteps is the number passed to RequestEventStep.
	/// </summary>
	[System.Serializable]
	public class Step
	{
		[Tooltip("Optional name for this event. This will overwrite the generic 'Element' default label.")]
		public string eventLabel;									// Descriptor for organization purposes and debug reference
		[Tooltip("A list of objects to activate upon trigger of this event.")]
		public List<GameObject> objectsToActivate;					// Objects to activate per this Step's event execution
		[Tooltip("A list of objects to deactivate upon trigger of this event.")]
		public List<GameObject> objectsToDeactivate;				// Objects to deactivate per this Step's event execution
		/// <summary>
		/// Scripts-only mode touches every MonoBehaviour on the listed objects themselves,
		/// including this manager if it is listed, but not on their children.
		/// </summary>
		[Tooltip("If true, will enable or disable all MonoBehaviour script components found on event reference objects and leave the activation state of the objects as they are. If false, will simply activate or deactivate event reference objects, which has a recursive effect on any of their child objects.")]
		public bool affectScriptsOnly;								// Disabling an object disables recursively. If true, object is unchanged and recursive scripts are enabled or disabled
	}

	[Tooltip("Each event that can be triggered, as expressed by objects that are activated or deactivated.")]
	public List<Step> eventSteps = new List<Step>();				// Each event that can happen, as expressed by objects that activate or deactivate

	bool logging;

	//==================================== MonoBehaviour methods
	
	void Awake()
	{
		logging = Debug.isDebugBuild;
	}
	
	void Start()
	{
		// Validate object activations
		foreach (Step s in this.eventSteps)
		{
			// A null list in a step, as from a script-built Step, throws here; inspector-built
			// steps get empty lists.
			foreach (GameObject go in s.objectsToActivate)
			{
				if (go == null)
				{
					if (logging == true)
						Debug.LogWarning("--- EventManager [Start] : " + this.gameObject.name + " Event Step " + s.eventLabel + " has a missing Object To Activate. Will ignore.");
				}
			}

			foreach (GameObject go in s.objectsToDeactivate)
			{
				if (go == null)
				{
					if (logging == true)
						Debug.LogWarning("--- EventManager [Start] : " + this.gameObject.name + " Event Step " + s.eventLabel + " has a missing Object To Deactivate. Will ignore.");
				}
			}
		}
	}
	
	//	!!! CALL THIS
	public void RequestEventStep(int step)
	{
		// Validate range of request
		if (step < 0 || step > eventSteps.Count - 1)
		{
			// Valid indices are 0 to Count - 1; an empty list rejects every request.
			if (logging == true)
				Debug.LogWarning("--- EventManager [RequestEventStep] : " + this.gameObject.name + " received request for Event Step " + step + " which is out of range. Will ignore.");
			return;
		}

		// Activate objects in Event Step objects to Activate
		foreach (GameObject go in eventSteps[step].objectsToActivate)
		{
			if (go != null)
			{
				// Did the specifier want to fire these as objects or components
				if (eventSteps[step].affectScriptsOnly == true)
				{
					if (AffectScripts(go, true) == false)
						if (logging == true)
							Debug.LogWarning("--- EventManager [RequestEventStep] : " + this.gameObject.name + " configured to Affect Scripts Only, but no MonoBehaviour scripts found on " + go.name + " in Objects To Activate. Will ignore.");
				}
				else
					go.SetActive(true);
			}
			else
				if (logging == true)
					Debug.LogWarning("--- EventManager [RequestEventStep] : " + this.gameObject.name + " Event Step " + eventSteps[step].eventLabel + " Object To Activate is missing. Will ignore.");
		}
		
		// Deactivate objects in Event Step objects to Deactivate
		foreach (GameObject go in eventSteps[step].objectsToDeactivate)
		{
			// Deactivation runs after activation, so an object listed in both ends up deactivated.
			if (go != null)
			{
				if (eventSteps[step].affectScriptsOnly == true)
				{
					if (AffectScripts(go, false) == false)
						if (logging == true)
							Debug.LogWarning("--- EventManager [RequestEventStep] : " + this.gameObject.name + " configured to Affect Scripts Only, but no MonoBehaviour scripts found on " + go.name + " in Objects To Deactivate. Will ignore.");
				}
				else
					go.SetActive(false);
			}
			else
				if (logging == true)
					Debug.LogWarning("--- EventManager [RequestEventStep] : " + this.gameObject.name + " Event Step " + eventSteps[step].eventLabel + " Object To Deactivate is missing. Will ignore.");
		}
	}

	/// <summary>
	/// Sets the enabled state of every MonoBehaviour on the object; returns false only when it has
	/// none.
	/// </summary>
	bool AffectScripts(GameObject go, bool enableScripts)
	{
		bool ret = false;

		// Get MonoBehaviour scripts from passed in go, ordered as attached
		MonoBehaviour[] scripts = go.GetComponents<MonoBehaviour>();
		if (scripts != null && scripts.Length > 0)
		{
			ret = true;
			foreach (MonoBehaviour m in scripts)
			{
				// Explicitly set enable state of scripts
				m.enabled = enableScripts;
			}
		}
		
		return ret;
	}
}
