using UnityEngine;

[AddComponentMenu("Adventure Toolkit/Event/Distance Measure")]

public class at_DistanceMeasure : MonoBehaviour {

/*

This component measures, in Unity units, the distance between the two specified game objects. This component is currently updated every frame, and therefore may cause measurable computational overhead when in use.

Monitor the object's distance property to see the current distance between the two objects. To influence or use the distance measurement, ask the parent game object for this component, and read the distance value. If the distance between the two objects is 0, both objects are occupying exactly the same location in space, which is a common occurrence when using parent/child relationships in a hierarchy.

*/

[Tooltip("One of two game objects to measure distance between.")]
public GameObject startMeasure; //One of two game objects to measure distance between.
[Tooltip("The other game object to measure distance between.")]
public GameObject endMeasure; //The other game object to measure distance between.
[Tooltip("The measured distance between Start Measure and End Measure objects each frame. This property is automatically updated at runtime.")]
public float distance; //The measured distance between Start Measure and End Measure objects each frame.

/// <summary>
/// Errors are printed only in debug builds; release builds still disable silently.
/// </summary>
bool logging; //A variable to hold whether or not we're doing debug logging.

//--- Awake() ---//

//Check if we're doing debug logging or not.

void Awake(){
	logging = Debug.isDebugBuild;
}

//--- Start() ---//

void Start(){

	//If the start measure object is missing, error and abort
	if (startMeasure == null){
		if (logging) Debug.LogError("--- DistanceMeasure [Start] : " + gameObject.name + " Start Measure object missing. Aborting.");
		// Both checks run even if the first fails, so both missing objects are reported.
		enabled = false;
	}

	//If the end measure game object is missing, error and abort.
	if (endMeasure == null){
		if (logging) Debug.LogError("--- DistanceMeasure [Start] : " + gameObject.name + " End Measure object missing. Aborting.");
		// Disabling stops Update, which would otherwise dereference the missing object every
		// frame.
		enabled = false;
	}
}

//--- Update() ---//

void Update(){

	//Take the distance between the two objects and store it.
	distance = Vector3.Distance (startMeasure.transform.position, endMeasure.transform.position);

}


}
