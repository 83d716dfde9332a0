using UnityEngine;

/* Keeps one object of each name alive across scene loads.
 * Notes:
 * 	Added at runtime by the Scene Manager to itself, its menu, and the music and captions objects it creates, which are all
 * 	persistent. When a scene is loaded again, the copies it brings in arrive under the same names and are destroyed here, so
 * 	the objects carried over from the first load stay single.
*/

[AddComponentMenu("Adventure Toolkit/Scene/Singleton By Name")]
public class at_SingletonByName : MonoBehaviour
{
	//==================================== MonoBehaviour methods

	void Awake()
	{
		// A newcomer gives way to any other object of the same name already carrying this component
		foreach (at_SingletonByName other in FindObjectsOfType(typeof(at_SingletonByName)) as at_SingletonByName[])
		{
			if (other != this && other.gameObject != gameObject && other.gameObject.name == gameObject.name)
			{
				Destroy(gameObject);
				return;
			}
		}
	}
}
