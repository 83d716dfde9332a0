/*
 * Hands a chosen texture to the scene's at_SceneManager as its loading screen once, at Start; when
 * no Scene Manager exists, the component logs an error in debug builds and disables itself.
 */
using UnityEngine;

[AddComponentMenu("Adventure Toolkit/Scene/Loading Screen Switch")]
public class at_LoadingScreenSwitch : MonoBehaviour
{
    [Tooltip("The texture to set as the Scene Manager's loading screen.")]
    public Texture loadingScreenTexture;

    private bool logging;
    private at_SceneManager sceneManager;

    void Awake()
    {
        // Error logs are written only in development builds.
        logging = Debug.isDebugBuild;
    }


    // Use this for initialization
    void Start()
    {
        sceneManager = FindObjectOfType<at_SceneManager>();
        if (sceneManager == null)
        {
            if (logging)
                Debug.LogError("--- LoadingScreenSwitch [Start] : " +
                               gameObject.name + " cannot find a Scene Manager. Aborting.");
            enabled = false;
        }
        else
            sceneManager.loadingScreen = loadingScreenTexture;
    }
}
