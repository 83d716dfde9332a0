using UnityEngine;

/// <summary>
/// Runs in edit mode too, so the object is held in place in the editor as well as in play.
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("Adventure Toolkit/Scene/Lock Game Object")]
public class at_LockGameObject : MonoBehaviour
{
    /// <summary>
    /// The values are captured from the object when the lock starts. Position and rotation are set
    /// in world space, scale in local space.
    /// </summary>
    Vector3 savedPosition = Vector3.zero;
    Quaternion savedRotation = Quaternion.identity;
    Vector3 savedLocalScale = Vector3.one;

    // The lock starts: save the pose to hold
    void OnEnable()
    {
        savedPosition = gameObject.transform.position;
        savedRotation = gameObject.transform.rotation;
        savedLocalScale = gameObject.transform.localScale;
    }

    // Update is called once per frame
    void Update()
    {
        // The values are reapplied in Update, FixedUpdate and LateUpdate so that changes made by
        // other scripts or physics in any of these phases are overwritten.
        gameObject.transform.position = savedPosition;
        gameObject.transform.rotation = savedRotation;
        gameObject.transform.localScale = savedLocalScale;
    }

    // FixedUpdate is called once per physics frame
    void FixedUpdate()
    {
        gameObject.transform.position = savedPosition;
        gameObject.transform.rotation = savedRotation;
        gameObject.transform.localScale = savedLocalScale;
    }

    // LateUpdate is called once per frame after and after objects in the scene have had all other update calls
    void LateUpdate()
    {
        gameObject.transform.position = savedPosition;
        gameObject.transform.rotation = savedRotation;
        gameObject.transform.localScale = savedLocalScale;
    }
}
