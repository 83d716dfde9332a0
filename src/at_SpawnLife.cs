using UnityEngine;

// Event - Spawn Life
// When this is instantiated, register with a Spawn Trigger and handle automated removal of spawned objects.

[AddComponentMenu("Adventure Toolkit/Event/Spawn Life")]
public class at_SpawnLife : MonoBehaviour {
	[Tooltip("The time in seconds this object is allowed to exist. After this time, the object will be destroyed.")]
	public float lifespan;
	[Tooltip("Reference to the Spawn Trigger that spawned this object, if any.")]
	public GameObject spawnTrigger;
	
	private bool logging; // Debug only
	private float birthTime;
	
	// Setup
	void Awake()
	{
		// Set in Awake so the lifespan counts from instantiation, before Start runs.
		birthTime = Time.timeSinceLevelLoad;
		logging = Debug.isDebugBuild;
	}
	
	// Setup
	void Start()
	{
		if(lifespan < 0f)
		{
			if(logging) Debug.LogWarning ("--- Spawn Life [Start] : " +gameObject+ " Lifespan is less than zero. Will set to zero.");
			lifespan = 0f;
		}
		
		if(spawnTrigger == null)
		{
			if(logging) Debug.LogWarning ("--- Spawn Life [Start] : " +gameObject.name+ " Spawn Trigger is missing. Will ignore.");
		}
	}
	
	// Upon deactivation
	void OnDisable()
	{
		// When a Spawn Trigger is set, it is left to remove or recycle this object through
		// Unregister; without one, the object destroys itself when deactivated.
		if(spawnTrigger != null)
		{
			at_SpawnTrigger spawner = spawnTrigger.GetComponent<at_SpawnTrigger>();
			if(spawner != null && gameObject != null)
			{
				spawner.Unregister (gameObject);
			}
		}
		else Object.Destroy (gameObject);
	}

	// Destroy this object after a time
	void Update()
	{
		// <= 1 ms lifespan condition will ignore
		if(lifespan < 0.001f) return;
		
		if(Time.timeSinceLevelLoad - birthTime >= lifespan) // time limit reached
		{
			if(spawnTrigger != null)
			{
				at_SpawnTrigger spawner = spawnTrigger.GetComponent<at_SpawnTrigger>();
				// Unregister is called every frame once the lifespan is reached, until the object
				// is removed or disabled.
				spawner.Unregister (gameObject);
			}
			else 
			{
				Object.Destroy (gameObject);
			}
		}
		
	}
	
}
