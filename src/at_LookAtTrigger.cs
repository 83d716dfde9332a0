using UnityEngine;

/// <summary>
/// The target mirrors the viewed state every frame, and it is switched off whenever this component
/// is disabled.
/// </summary>
[AddComponentMenu ("Adventure Toolkit/Event/Look At Trigger")]
public class at_LookAtTrigger : MonoBehaviour
{

	/// 
	/// PUBLIC
	/// 

	[Tooltip ("The Camera to track. Another object will be activated when the Looker Camera is looking at the position of this tool.")]
	public Camera lookerCamera;

	/// <summary>
	/// Compared with a strict less-than, so an object exactly at the tolerance angle counts as not
	/// viewed.
	/// </summary>
	[Tooltip ("The angle from center of Looker Camera view that is considered looked at if Use Angle Tolerance is true.")]
	public float angleTolerance = 30f;
	
	[Tooltip ("If true, will determine whether looked at based on the angle of the Looker Camera to this tool and if that falls within the Angle Tolerance. If false, any appearance of the position of this tool within frame of the Looker Camera is considered looked at.")]
	public bool useAngleTolerance;

	[Tooltip ("The object to activate when this tool is looked at and to deactivate when not.")]
	public GameObject activateOnTrigger;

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

	// OnDisable is called when the behavior becomes disabled or inactive.
	private void OnDisable ()
			{
			// deactivate the associated object
			if (activateOnTrigger != null)
					{
					// This runs even when Start disabled the component, so the target is switched
					// off in that case too.
					activateOnTrigger.SetActive (false);
					}
			}

	// Start is called before any of the Update methods
	private void Start ()
			{
			// if the Looker Camera is missing
			if (lookerCamera == null)
					{
					// inform the user
					if (logging)
							{
							// IsViewed also checks the camera for null, so disabling here mainly
							// prevents per-frame work.
							Debug.LogError ("--- LookAtTrigger [Start] : " + gameObject.name + " Looker Camera is missing. Aborting.");
							}

					// bail
					enabled = false;
					}

			// if the desired level of Angle Tolerance is impossible
			if (angleTolerance <= 0f)
					{
					// inform the user
					if (logging)
							{
							// This test runs even when angle tolerance is unused, so a zero value
							// still disables the component.
							Debug.LogError ("--- LookAtTrigger [Start] : " + gameObject.name + " Angle Tolerance value is invalid. This angle in degrees must be more than zero. Aborting.");
							}

					// bail
					enabled = false;
					}
			
			// if the trigger object is missing
			if (activateOnTrigger == null && logging)
					{
					// A missing target only triggers a warning; the view test still runs, but
					// nothing is toggled.
					Debug.LogWarning ("--- LookAtTrigger [Start] : " + gameObject.name + " Trigger Object is missing. Will ignore.");
					}
			} // end Start

	// Update is called every frame
	private void Update ()
			{
			// if we are being looked at
			if (IsViewed ())
			{
			// activate the trigger object
			if (activateOnTrigger != null)
					{
					// This sets the object active every frame it is in view.
					activateOnTrigger.SetActive (true);
					}
			}
			// otherwise we are not being looked at
			else
					{
					// deactivate the trigger object
					if (activateOnTrigger != null)
							{
							// Any other component that activates the same object is overridden
							// here every frame.
							activateOnTrigger.SetActive (false);
							}
					}
			}

	// CUSTOM METHODS

	// Determine if this tool is currently being looked at
	private bool IsViewed ()
			{
			// locally store if this object is in bounds
			bool bounds = false;

			// if the Looker Camera is present
			if (lookerCamera != null)
					{
					// if we are set to use angle tolerance
					if (useAngleTolerance == true)
							{
							// get our camera forward heading
							Vector3 playerHeading = lookerCamera.transform.forward;

							// get a vector to our object
							Vector3 objectVector = gameObject.transform.position - lookerCamera.transform.position;

							// normalize players heading
							playerHeading.Normalize ();

							// normalize the vector to our object
							objectVector.Normalize ();

							// if the angle between the two vectors is less than the angle tolerance
							if (Vector3.Angle (playerHeading, objectVector) < angleTolerance)
									{
									// this object is in bounds
									bounds = true;
									}
							}
					// otherwise we are NOT set to use angle tolerance
					else
							{
							// get the screen position of this tool
							Vector3 screenPos = lookerCamera.WorldToViewportPoint (gameObject.transform.position);

							// if the screen position has valid coordinates in front of the camera
							if (screenPos.x >= 0 && screenPos.x <= 1 && screenPos.y >= 0 && screenPos.y <= 1 && screenPos.z > 0)
									{
									// this tool is in bounds
									bounds = true;
									}
							}
					}

			// report any bounds hit
			return bounds;
			}
	}
