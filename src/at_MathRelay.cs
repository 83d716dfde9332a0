using UnityEngine;

/// <summary>
/// Source and destination are public fields looked up by name through reflection; properties are
/// not found by GetField.
/// </summary>
[AddComponentMenu ("Adventure Toolkit/Event/Math Relay")]
public class at_MathRelay : MonoBehaviour
{

	///
	/// PUBLIC
	/// 

	[Tooltip ("The MonoBeahviour tool that contains the source property to operate on.")]
	public MonoBehaviour scriptSource;

	/// <summary>
	/// Must name a public instance field of a numeric type that Convert.ToSingle accepts.
	/// </summary>
	[Tooltip ("The float or integer property name to use as the source value for math operation.")]
	public string propertySource;

	[Tooltip ("The type of math operation to perform on the source property value.")]
	public MathOperation operation;

	[Tooltip ("The value to use in the math operation.")]
	public float operationValue;

	[Tooltip ("The math operation result value. This property will be automatically updated upon math relay.")]
	public float resultValue;

	[Tooltip ("Optional MonoBehaviour tool that contains the destination property to relay the math result.")]
	public MonoBehaviour scriptDestination;

	[Tooltip ("Optional float or integer property name to use as the destination of the math result.")]
	public string propertyDestination;

	[Tooltip ("Optional object to activate upon completion of operation.")]
	public GameObject activateOnComplete;
	
	[Tooltip ("If true, will deactivate this game object upon completion of operation. If false, will disable this component instead.")]
	public bool resetOnComplete;

	///
	/// PRIVATE AND LOCAL
	/// 

	private bool logging;
	/// <summary>
	/// This flag remembers a passed Start validation, so later re-enables can redo the math without
	/// validating again.
	/// </summary>
	private bool validSetup;
	/// <summary>
	/// Set when a reactivation completes; Update deactivates the object, which cannot be done while
	/// it is being activated.
	/// </summary>
	private bool reset;

	///
	/// MONOBEHAVIOUR METHODS
	/// 

	// Cache the logging state for performance.
	private void Awake ()
			{
			// Every warning and error in this component is gated on this flag.
			logging = Debug.isDebugBuild;
			}

	// OnEnable is called when the object becomes enabled and active.
	private void OnEnable ()
			{
			// if we are re-activating
			if (validSetup && resetOnComplete)
					{
					// On the first enable validSetup is still false, so this waits for Start;
					// after that, each reactivation recomputes and completes as Start does.
					DoMath ();
					if (activateOnComplete != null) activateOnComplete.SetActive (true);
					reset = true;
					}
			}

	// Update is called each frame
	private void Update ()
			{
			// if a reactivation completed
			if (reset)
					{
					reset = false;
					gameObject.SetActive (false);
					}
			}

	/// <summary>
	/// Runs once; later runs come only through OnEnable, and only when resetOnComplete is set.
	/// </summary>
	private void Start ()
			{
			// if the Script Source is missing
			if (scriptSource == null)
					{
					// inform the user
					if (logging)
							{
							Debug.LogError ("--- MathRelay [Start] : " + gameObject.name + " Script Source is missing. Aborting.");
							}

					// bail
					enabled = false;
					}

			// if the Property Source is empty
			if (propertySource == "")
					{
					// inform the user
					if (logging)
							{
							Debug.LogError ("--- MathRelay [Start] : " + gameObject.name + " Property Source is invalid. Aborting.");
							}

					// bail
					enabled = false;
					}
			
			// if all is well
			validSetup = enabled;

			// validSetup copies enabled, so any failed check above stops the math from running.
			if (validSetup)
				{
				// An unknown field name makes GetField return null, and the following call throws,
				// which ends Start before activation and reset.
				DoMath ();
				}

			// if the setup is valid and the activate on complete value is set
			if (validSetup && activateOnComplete != null)
					{
					activateOnComplete.SetActive (true);
					}

			// if the reset on trigger value is set
			if (resetOnComplete)
					{
					// deactivate our master object
					gameObject.SetActive (false);
					}
			// otherwise
			else
					{
					// deactivate our logic controlling script
					enabled = false;
					}
						
			}

	/// <summary>
	/// resultValue keeps its old value if the operation matches no branch.
	/// </summary>
	private void DoMath ()
			{
			// locally store the value from the source
			float sourceValue = System.Convert.ToSingle (scriptSource.GetType ().GetField (propertySource).GetValue (scriptSource));

			// if the operation is Addition
			if (operation == MathOperation.Addition)
					{
					// add the numbers
					resultValue = sourceValue + operationValue;
					}
			// otherwise if the operation is Multiplication
			else if (operation == MathOperation.Multiplication)
					{
					// multiply the numbers
					resultValue = sourceValue * operationValue;
					}
			// otherwise if the operation is NoMoreThan
			else if (operation == MathOperation.NoMoreThan)
					{
					// clamp the result as source would be no more than value
					resultValue = Mathf.Clamp (sourceValue, sourceValue, operationValue);
					}
			// otherwise if the operation is NoLessThan
			else if (operation == MathOperation.NoLessThan)
					{
					// clamp the result as source would no less than value
					resultValue = Mathf.Clamp (sourceValue, operationValue, sourceValue);
					}
			// otherwise if the operation is RemainderAfterDividedBy
			else if (operation == MathOperation.RemainderAfterDividedBy)
					{
					// apply the modulo operator
					resultValue = sourceValue % operationValue;
					}

			// if we have a valid destination
			if (scriptDestination != null && propertyDestination != "")
					{
					// complete the relay
					System.Reflection.FieldInfo destinationField = scriptDestination.GetType ().GetField (propertyDestination);
					// Convert.ChangeType rounds for integer fields, so 2.5 becomes 2 and 3.5
					// becomes 4, and an unknown destination name throws here.
					destinationField.SetValue (scriptDestination, System.Convert.ChangeType (resultValue, destinationField.FieldType));
					}
			}

	// This enum is used to list the operations this tool supports, effectively:
	// Addition: simple addition between source value and operation value
	// Multiplication: simple multiplication between source value and operation value
	// NoMoreThan: the lesser of the two values, between source and operation value
	// NoLessThan: the greater of the two values, between source and operation value
	// RemainderAfterDividedBy: the remainder after the division of source by operation value (% operator)
	public enum MathOperation
		{
		/// <summary>
		/// The order matters because the inspector stores these values by position.
		/// </summary>
		Addition,
		Multiplication,
		NoMoreThan,
		NoLessThan,
		RemainderAfterDividedBy
		}
	}
