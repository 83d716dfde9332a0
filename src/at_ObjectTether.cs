/*
 * Pulls one object toward another whenever the distance between them exceeds a slack length,
 * moving it by a fraction of the excess on each update. Start checks both references and clamps a
 * negative length or tension to zero. Update or FixedUpdate then runs UpdateTether, depending on
 * useFixedUpdate. The object is moved by translating it in world space, not by applying forces.
 */
using UnityEngine;

[AddComponentMenu("Adventure Toolkit/Action/Object Tether")]
public class at_ObjectTether : MonoBehaviour
{
	[Tooltip("The object whose transform represents the pulling end of this tether.")]
	public GameObject tetherHitch = null ;
	[Tooltip("The object whose transform will be pulled by the Tether Hitch.")]
	public GameObject tetheredObject = null ;
	[Tooltip("The length of allowable slack between the Tether Hitch and the Tethered Object, expressed as distance.")]
	public float tetherLength = 5f ;
	[Tooltip("The tension of the tether that translates to the apparent stiffness of the tether. This value represents how aggressively the Tethered Object will be maintained within Tether Length. Typically, this is between zero and one.")]
	public float tetherTension = 0.1f ;
	[Tooltip("If true, this tool will update based on a fixed measure of time, used just prior to physics updates on Rigidbody objects. If false, this will be updated each frame, which is variable and can be slightly out of sync with physics.")]
	public bool useFixedUpdate = false ;

	/// <summary>
	/// Whether the last evaluated update found the distance beyond tetherLength.
	/// </summary>
	private bool tetherTaut = false ;
	/// <summary>
	/// Set true the first time the taut state differs from tetherTaut; until then UpdateTether
	/// returns before it moves anything.
	/// </summary>
	private bool tetherChange = false ;
	
	private bool logging = false ;

	void Awake ()
	{
		logging = Debug.isDebugBuild ;
	}

	void Start ()
	{
		if (tetherHitch == null)
		{
			if (logging) Debug.LogError("--- ObjectTether [Start] : " + this.gameObject.name + " Tether Hitch is missing. Aborting.") ;
			enabled = false ;
		}
		else if (tetheredObject == null)
		{
			if (logging) Debug.LogError("--- ObjectTether [Start] : " + this.gameObject.name + " Tethered Object is missing. Aborting.") ;
			enabled = false ;
		}
		else
		{
			if (tetherLength < 0f)
			{
				if (logging) Debug.LogWarning("--- ObjectTether [Start] : " + this.gameObject.name + " Tether Length is less than zero. Will use a value of zero.") ;
				tetherLength = 0f ;
			}

			if (tetherTension < 0f)
			{
				if (logging) Debug.LogWarning("--- ObjectTether [Start] : " + this.gameObject.name + " Tether Tension is less than zero. Will use a value of zero.") ;
				tetherTension = 0f ;
			}
		}
	}

	void Update ()
	{
		if (!useFixedUpdate)
			UpdateTether() ;
	}

	void FixedUpdate ()
	{
		if (useFixedUpdate)
			UpdateTether() ;
	}

	private void UpdateTether ()
	{
		if (tetherHitch == null || tetheredObject == null)
			return ;

		Rigidbody tetheredRigidbody = tetheredObject.GetComponent<Rigidbody>() ;

		float tetherDistance = Vector3.Distance(tetheredObject.transform.position, tetherHitch.transform.position) ;
		// If the object starts within the slack, updates return here; if it starts beyond the
		// slack, the first update sets tetherChange.
		if (tetherTaut != tetherDistance > tetherLength)
			tetherChange = true ;
		if (!tetherChange)
			return ;

		if (tetherDistance > tetherLength)
		{
			//Emulates a rubber tether that pulls on the Tethered Object in the direction of the Hitch.
			tetherTaut = true ;
			// The pull is the unit direction toward the hitch times the excess times the tension.
			// For example, distance 7, length 5 and tension 0.1 move the object 0.2 units per
			// call, and because the step is not scaled by frame time, the rate differs between
			// Update and FixedUpdate.
			Vector3 tetherPull = tetherHitch.transform.position - tetheredObject.transform.position ;
			tetherPull.Normalize() ;
			tetherPull.x *= (tetherDistance - tetherLength) * tetherTension ;
			tetherPull.y *= (tetherDistance - tetherLength) * tetherTension ;
			tetherPull.z *= (tetherDistance - tetherLength) * tetherTension ;
			
			if ((tetheredRigidbody != null && tetheredRigidbody.useGravity) || tetheredObject.GetComponent<CharacterController>() != null)
				Mathf.Clamp(tetherPull.y, -Physics.gravity.y, 9.9f) ;
			
			if (!float.IsNaN(tetherPull.x) && !float.IsNaN(tetherPull.y) && !float.IsNaN(tetherPull.z))
				tetheredObject.transform.Translate(tetherPull, Space.World) ;
		}
		else
			tetherTaut = false ;
	}

	//Displays transition vectors in editor only.
	void OnDrawGizmos ()
	{
		if (this.enabled)
		{
			Vector3 sourceLoc ;
			Vector3 targetLoc ;
			if (tetheredObject != null)
				sourceLoc = tetheredObject.transform.position ;
			else
				sourceLoc = this.gameObject.transform.position ;
			if (tetherHitch != null)
				targetLoc = tetherHitch.transform.position ;
			else
				targetLoc = this.gameObject.transform.position ;
			
			// The line is red when a hitch is assigned. The sphere shows the slack radius around
			// the hitch, gray when the settings are valid.
			if (tetherHitch != null)
				Gizmos.color = Color.red ;
			
			Gizmos.DrawLine(sourceLoc, targetLoc) ;
			Gizmos.color = Color.gray ;
			//Tether range will show as red when not valid.
			if (tetherHitch == null || tetheredObject == null || tetherLength < 0f || tetherTension < 0f)
				Gizmos.color = Color.red ;

			Gizmos.DrawWireSphere(targetLoc, tetherLength) ;
		}
	}
}
