/*
 * Turns the object's trigger collider into a thrust volume. Each physics step, it pushes the
 * rigidbodies and Character Controllers inside it along a fixed direction, or radially away from
 * the object's centre when the direction is zero. Start checks that the first Collider is a
 * trigger, normalizes the direction and validates the optional single allowed object.
 * OnTriggerStay then waits for the end of the physics step before it sets a rigidbody's velocity
 * or moves a Character Controller. OnDrawGizmos draws the direction, the strength and the trigger
 * state in the Scene view.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Adventure Toolkit/Action/Volume Thruster")]
public class at_VolumeThruster : MonoBehaviour 
{
	/// <summary>
	/// Only the direction is used: Start normalizes it, so its length has no effect.
	/// </summary>
	[Tooltip("The direction of thrust to apply to valid rigidbody colliders or character controllers that fall within this tool's Collider. If this is zero, will radiate thrust from the center of this object.")]
	public Vector3 thrustVector = Vector3.up;

	[Tooltip("If true, will orient the thrust vector based on the local rotation of this game object. If false, the thrust vector will be based on global space.")]
	public bool useLocalSpace;

	/// <summary>
	/// A negative value pushes the other way, and OnDrawGizmos draws it in red.
	/// </summary>
	[Tooltip("The amount of thrust to be applied in the direction of the Thrust Vector or radially if zero, expressed as distance per frame.")]
	public float thrustMagnitude;

	[Tooltip("Optional reference to a specific object to allow, to the exclusion of all other colliders. If this is null, any rigidbody collider or character controller will be considered valid. Note rigidbody and character motor components handle gravity in independent ways and differ by default settings.")]
	public GameObject validCollider;

	bool logging = false;

	void Awake()
	{
		logging = Debug.isDebugBuild;
	}

	void Start()
	{
		Collider myCollider = gameObject.GetComponent<Collider>();
		if (myCollider == null)
		{
			if (logging)
				Debug.LogError("--- VolumeThruster [Start] : " + gameObject.name + " has no Collider component attached, which is required to define the volume and detect collision. Remember to set Is Trigger to true. Aborting.");
			enabled = false;
		}
		else
		{
			// GetComponent returns the first Collider, so both branches abort. The message depends
			// only on whether other Colliders exist.
			if (!myCollider.isTrigger)
			{
				if (gameObject.GetComponents<Collider>().Length < 2)
				{
					if (logging)
						Debug.LogError("--- VolumeThruster [Start] : " + gameObject.name + " Collider component Is Trigger is false. Aborting.");
					enabled = false;
				}
				else
				{
					if (logging)
						Debug.LogError("--- VolumeThruster [Start] : " + gameObject.name + " has multiple Collider components and the first is Is Trigger false. Have only this trigger collider on this object, or ensure the trigger collider is attached first. Aborting.");
					enabled = false;
				}
			}
		}

		// A zero vector stays zero after normalizing, so the radial mode survives. Example:
		// (0,2,0) becomes (0,1,0).
		thrustVector.Normalize();

		if (thrustMagnitude == 0f)
		{
			if (logging)
				Debug.LogWarning("--- VolumeThruster [Start] : " + gameObject.name + " has a thrust magnitude of zero, indicating no thrust force. Will ignore.");
		}

		// myCollider is reused here to hold the Valid Collider's own Collider.
		if (validCollider != null)
			myCollider = validCollider.GetComponent<Collider>();

		// If the Valid Collider has no Collider, the second test in OnTriggerStay lets every
		// object through.
		if (validCollider != null && myCollider == null)
		{
			if (logging)
				Debug.LogWarning("--- VolumeThruster [Start] : " + gameObject.name + " Valid Collider " + validCollider.name + " has no collider component. Will validate any Rigidbody collider or Character Controller object.");
		}
		else
		{
			if (validCollider != null && validCollider.GetComponent<Rigidbody>() == null && validCollider.GetComponent<CharacterController>() == null)
			{
				if (logging)
					Debug.LogError("--- VolumeThruster [Start] : " + gameObject.name + " Valid Collider " + validCollider.name + " has no required physics Rigidbody or Character Controller component. Aborting.");
				enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Unity accepts OnTriggerStay as a coroutine. Waiting for WaitForFixedUpdate applies the
	/// thrust after the current physics step.
	/// </summary>
	IEnumerator OnTriggerStay(Collider collider)
	{
		yield return new WaitForFixedUpdate();

		if (enabled && thrustMagnitude != 0f)
		{
			if (validCollider == null || validCollider.GetComponent<Collider>() == null || collider.gameObject == validCollider)
			{
				Vector3 thrustVect = thrustVector;

				// The radial direction points from this object's centre to the other object's
				// position. It is zero if the two positions coincide.
				if (thrustVect == Vector3.zero)
				{
					thrustVect = collider.gameObject.transform.position - gameObject.transform.position;
					thrustVect.Normalize();
				}

				// Scaling happens before rotation, so useLocalSpace only turns the direction; a
				// radial direction is already in world space.
				thrustVect *= thrustMagnitude;

				// The test reads the field rather than thrustVect, so a radial direction is never
				// rotated.
				if (useLocalSpace && thrustVector != Vector3.zero)					
					thrustVect = Quaternion.Euler(gameObject.transform.eulerAngles) * thrustVect;				
				
				Rigidbody rb = collider.gameObject.GetComponent<Rigidbody>();
				if (rb != null)
				{
					//Rigidbody physics currently require applying gravity force manually.
					thrustVect += Physics.gravity;

					// The velocity is replaced on each step rather than added to. Example: a
					// thrust of (0,5,0) with a gravity of (0,-9.81,0) gives (0,-4.81,0).
					rb.velocity = thrustVect;
				}
				else
				{
					if (collider.gameObject.GetComponent<CharacterController>() != null)
					{
						CharacterController cc = collider.gameObject.GetComponent<CharacterController>();
						// SimpleMove treats the vector as a speed per second, ignores its y
						// component and applies gravity itself.
						cc.SimpleMove(thrustVect);
					}
				}
			}
		}
		else
			yield return false;
	}

	void OnDrawGizmos()
	{
		Collider myCollider = gameObject.GetComponent<Collider>();

		// In the editor, enabled follows the component's checkbox, so the gizmos are hidden when
		// the component is unchecked.
		if (enabled)
		{
			//Local or Global laser.
			if (useLocalSpace)
				Gizmos.DrawLine(gameObject.transform.position, gameObject.transform.position + Vector3.Normalize(Quaternion.Euler(gameObject.transform.eulerAngles) * thrustVector));			
			else
				Gizmos.DrawLine(gameObject.transform.position, gameObject.transform.position + Vector3.Normalize(thrustVector));

			//Negative thrust?
			Gizmos.color = Color.gray;
			// The sphere's radius is half the magnitude, so a magnitude of 4 draws a sphere of
			// radius 2.
			if (thrustMagnitude < 0f)
				Gizmos.color = Color.red;

			//Sphere is normal power, centered in the object.
			Gizmos.DrawWireSphere(gameObject.transform.position, thrustMagnitude / 2);

			//Valid trigger collider?
			Gizmos.color = Color.gray;
			// Red shows that the first Collider is missing or is not a trigger, which Start would
			// reject.
			if (myCollider == null || !myCollider.isTrigger)
				Gizmos.color = Color.red;

			Gizmos.DrawWireCube(gameObject.transform.position, Vector3.one * 0.33f);
		}
	}
}
