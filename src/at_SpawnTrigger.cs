/*
 * Spawns one clone of a prefab, copying a target object's position, rotation and scale, on the
 * first Update after this component is enabled. Each clone gets an at_SpawnLife component holding
 * the lifespan and a reference back to this trigger's game object. CullPrefabs and OnDestroy use
 * that reference to pick this trigger's clones out of all at_SpawnLife objects in the scene. After
 * spawning, clones beyond maxAlive are culled. The trigger then either disables itself for good or
 * deactivates its object, so it spawns again on reactivation.
 */
using UnityEngine;

[AddComponentMenu("Adventure Toolkit/Action/Spawn Trigger")]

public class at_SpawnTrigger : MonoBehaviour {
	
	[Tooltip("The prefab object to spawn, as a clone of the prefab reference. This object must be found in a project folder called Resources to be accessible at runtime.")]
	public GameObject spawnPrefab;
	[Tooltip("The object whose transform position, rotation and scale represent the target transform values for the prefab to be spawned.")]
	public GameObject spawnTarget;
	[Tooltip("The name to be given to spawned objects. If none is provided, the Spawn Prefab name will be used with the suffix, '_spawn'.")]
	public string spawnName;
	[Tooltip("The time in seconds in which the spawned object will exist in the scene. If zero, the object will be allowed to exist indefinitely.")]
	public float lifespan;
	[Tooltip("The maximum number of spawned objects this factory will allow. If more are created, the oldest will be destroyed.")]
	public int maxAlive = 1;
	[Tooltip("If true, will deactivate this game object upon spawning and repeat the spawning upon re-activation. If false, will disable this component instead.")]
	public bool resetOnTrigger;
	
	/// <summary>
	/// Set only on the non-reset path, so re-enabling a trigger that already fired this way does
	/// not spawn again.
	/// </summary>
	private bool triggered;
	private bool logging;
	
	void Awake(){
		logging = Debug.isDebugBuild;
	}
	
	// Use this for initialization
	void Start () {
		if(spawnPrefab == null){
			if(logging) Debug.LogError("--- Spawn Trigger [Start] : " + gameObject.name + " Spawn Prefab is missing. Aborting.");
			enabled = false;
		}
		else {
			// Spawning loads the prefab by name from Resources instead of using the reference
			// directly, so the name must match an asset there.
			if (Resources.Load(spawnPrefab.name, typeof(GameObject)) == null) {
				if(logging) Debug.LogError("--- Spawn Trigger [Start] : " + gameObject.name + " Spawn Prefab '" + spawnPrefab.name + "' is not found in a folder called Resources. This is required to be accessible at runtime. Aborting.");
				enabled = false;
			}
		}
		if(spawnTarget == null){
			if(logging) Debug.LogWarning("--- Spawn Trigger [Start] : " + gameObject.name + " Spawn Target is missing. Will use this object as target.");
			spawnTarget = gameObject;
		}
		// Example: a prefab named Crate with no spawn name given yields clones named Crate_spawn.
		if(spawnName == "" && spawnPrefab != null)spawnName = spawnPrefab.name + "_spawn";
		if(lifespan < 0){
			if(logging) Debug.LogWarning("--- Spawn Trigger [Start] : " + gameObject.name + " Lifespan is less than zero. Will set to zero.");
			lifespan = 0;
		}
		if(maxAlive < 1){
			if(logging) Debug.LogWarning("--- Spawn Trigger [Start] : " + gameObject.name + " Max Alive is less than one. Will set to one.");
			maxAlive = 1;
		}
	}
	
	void OnDestroy () {
		// Destroying the trigger also destroys every clone whose at_SpawnLife points back to its
		// game object.
		at_SpawnLife[] spawns = (at_SpawnLife[])FindObjectsOfType(typeof(at_SpawnLife));
		foreach(at_SpawnLife spawn in spawns){
			if(spawn.spawnTrigger == gameObject) Object.Destroy(spawn.gameObject);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(!triggered) AddPrefab();
	}
	
	public void AddPrefab(){
		GameObject instance = Instantiate(Resources.Load(spawnPrefab.name, typeof(GameObject))) as GameObject;
		if(instance != null){
			instance.name = spawnName;
			if(spawnTarget != null){
				instance.transform.position = spawnTarget.transform.position; // Remember, this is an object spawning not a particle spawning.
				instance.transform.rotation = spawnTarget.transform.rotation;
				instance.transform.localScale = spawnTarget.transform.localScale;
			}
			else Debug.LogWarning("--- Spawn Trigger [AddPrefab] : " + gameObject.name + " Spawn Target is missing. Will ignore.");
			// Registering before culling means the new clone is included in the count.
			Register(instance);
			if(maxAlive > 0)CullPrefabs();
			if(!resetOnTrigger){ 
				enabled = false;
				triggered = true;
			}
			else gameObject.SetActive (false); 
		}
		else Debug.LogWarning("--- Spawn Trigger [AddPrefab] : " + gameObject.name + " was unable to add prefab.");
	}
	
	public void CullPrefabs(){
		int totalNum = 0;
		at_SpawnLife[] spawns = (at_SpawnLife[])FindObjectsOfType(typeof(at_SpawnLife));
		foreach(at_SpawnLife spawn in spawns){
			if(spawn.spawnTrigger == gameObject) totalNum++;
		}
		// Example: maxAlive 2 with three matching clones; the loop walks the found array from the
		// end, destroying matching clones until the count drops to 2.
		if(totalNum > maxAlive){
			for(int i = spawns.Length - 1; i > 0; i--){
				if(spawns[i].spawnTrigger == gameObject){
					Unregister(spawns[i].gameObject);
					totalNum--;
				}
				if(totalNum <= maxAlive) break;
			}
		}
	}
	
	public void Register(GameObject spawn) {
		// Each call adds a new at_SpawnLife, so Register expects an instance that does not already
		// have one.
		at_SpawnLife spawnLife = spawn.AddComponent<at_SpawnLife>();
		spawnLife.lifespan = lifespan;
		spawnLife.spawnTrigger = gameObject;
	}
	
	public void Unregister(GameObject spawn) {
		at_SpawnLife spawnLife = spawn.GetComponent<at_SpawnLife>();
		spawnLife.lifespan = 0;
		Destroy(spawn);
	}
}
