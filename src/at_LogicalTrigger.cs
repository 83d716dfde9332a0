using UnityEngine;

/// <summary>
/// Evaluates once and then turns itself off, either the whole object or just this component, so it
/// never polls continuously.
/// </summary>
[AddComponentMenu ("Adventure Toolkit/Event/Logical Trigger")]
public class at_LogicalTrigger : MonoBehaviour
{

	///
	/// PUBLIC
	/// 

	[Tooltip ("The Logic Mode of this trigger, determining the condition to activate a target object. If Not, will trigger if none of the Logical Key Object are active. If And, will trigger if all are active. If Or, will trigger if any are active. If Xor, will trigger if only one is active.")]
	public LogicalMode logicMode;

	/// <summary>
	/// Every entry is dereferenced during evaluation, so a null element throws.
	/// </summary>
	[Tooltip ("A list of objects whose active state are the conditions to be checked per the Logical Mode.")]
	public GameObject[] logicalKeyObjects;
	
	[Tooltip ("The object to activate if the Logical Mode conditions evaluate as true, per the Logical Mode setting.")]
	public GameObject logicalTarget;

	[Tooltip ("If true, will deactivate the Logical Target object if the Logical Mode conditions evaluate as false.")]
	public bool deactivateIfFalse;

	/// <summary>
	/// Only with this set does re-activating the object run the check again; otherwise it runs once
	/// per enable of the component.
	/// </summary>
	[Tooltip ("If true, will deactivate upon evaluating and evaluate again once re-activated. If false, will disable this component instead.")]
	public bool resetOnTrigger;

	/// 
	/// PRIVATE AND LOCAL
	/// 

	private bool logging;

	///
	/// MONOBEHAVIOUR METHODS
	/// 

	// Cache the logging state for performance.
	private void Awake ()
			{
			logging = Debug.isDebugBuild;
			}

	/// <summary>
	/// All checks run even after one fails, so several errors can be logged; logicalKeyObjects must
	/// be assigned or the length test throws.
	/// </summary>
	private void Start ()
			{
			// if the Logical Key Objects are empty
			if (logicalKeyObjects.Length < 1)
					{
					// inform the user
					if (logging)
							{
							// Not and And still run with a single key; only Or and Xor require two
							// or more.
							Debug.LogError ("--- Logical Trigger [Start] : " + gameObject.name + " Logical Key Objects is empty. Aborting.");
							}

					// bail
					enabled = false;
					}

			// if the Logical Target is missing
			if (logicalTarget == null)
					{
					// inform the user
					if (logging)
							{
							Debug.LogError ("--- Logical Trigger [Start] : " + gameObject.name + " Logical Target is missing. Aborting.");
							}

					// bail
					enabled = false;
					}

			// if the Logic Mode is set to (something other than) And or Not, but Logical Key Objects is only a single entry
			if ((logicMode == LogicalMode.Or || logicMode == LogicalMode.Xor) && logicalKeyObjects.Length < 2)
					{
					// inform the user
					if (logging)
							{
							// This check only applies to Or and Xor.
							Debug.LogError ("--- Logical Trigger [Start] : " + gameObject.name + " the Logic Mode set (" + logicMode + ") requires more than one Logical Key Object defined. Aborting.");
							}

					// bail
					enabled = false;
					}
			}

	// Update is called every frame
	private void Update ()
			{
			// do logic trigger
			DoLogicTrigger ();
			}

	// CUSTOM METHODS

	// Do a single logic evaluation
	private void DoLogicTrigger ()
			{
			// locally store our evaluation result
			bool result = false;

			// iterate through each logical key object
			foreach (GameObject logicalKey in logicalKeyObjects)
				{
				// if the check mode is Not
				if (logicMode == LogicalMode.Not)
					{
					// if any one of the keys is active
					if (logicalKey.activeSelf)
						{
						// we immediately fail this condition and can break the loop
						result = false;
						// For Not, the result becomes true only if every key is inactive, since
						// any active key breaks out with false.
						break;
						}
					// otherwise the target key object is not active
					else
						{
						// this evaluation passes
						result = true;
						}
					}
				// otherwise if the check mode is And
				else if (logicMode == LogicalMode.And)
					{
					// if any one of the keys is NOT active
					if (!logicalKey.activeSelf)
						{
						// we immediately fail this condition and can break the loop
						result = false;
						// For And, the result stays true only if no inactive key is met before the
						// loop ends.
						break;
						}
					// otherwise the target key object is active
					else
						{
						// this evaluation passes
						result = true;
						}
					}
				// otherwise if the check mode is Or
				else if (logicMode == LogicalMode.Or)
					{
					// if one of the keys is active
					if (logicalKey.activeSelf)
						{
						// this condition passes and we can break our loop
						result = true;
						// For Or, the first active key settles the result; inactive keys before it
						// leave it false.
						break;
						}
					// otherwise the target key object is not active
					else
						{
						// this evaluation fails
						result = false;
						}
					}
				// otherwise if the check mode is Xor
				else if (logicMode == LogicalMode.Xor)
					{
					// if the key is active but the result variable is already set to true
					if (logicalKey.activeSelf && result)
						{
						// we immediately fail this condition and can break the loop
						result = false;
						// A second active key forces false and stops the loop, so Xor means
						// exactly one active key.
						break;
						}
					// otherwise if the key is active and the result is still false
					else if (logicalKey.activeSelf && !result)
						{
						// set our result to true
						result = true;
						}
					}
				}

			// if the evaluation passed
			if (result)
					{
					// activate the target object
					logicalTarget.SetActive (true);
					}
			// otherwise if the key status indicates deactivation should occur
			else if (deactivateIfFalse)
					{
					// deactivate the target object
					logicalTarget.SetActive (false);
					}

			// if resetOnTrigger is set
			if (resetOnTrigger)
					{
					// deactivate this controlling object to re-evaluate on next activation
					gameObject.SetActive (false);
					}
			// otherwise
			else
					{
					// deactivate this script instead
					enabled = false;
					}	
			}

	// This enum is used to list the modes of logical evaluations this tool supports, effectively:
	// Not: and none of the target objects ARE active
	// And: as long as all of the target objects are active
	// Or: any of the target objects are active
	// Xor: as long as only one of the target objects are active
	public enum LogicalMode
		{
		/// <summary>
		/// The order matters because the inspector stores these values by position.
		/// </summary>
		Not,
		And,
		Or,
		Xor
		}
	}
