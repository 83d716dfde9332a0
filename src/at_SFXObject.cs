using UnityEngine;

/// <summary>
/// A tool to set an audio sound object type for mute controls of main music and sfx via the Scene Manager.
/// </summary>
[AddComponentMenu("Adventure Toolkit/Audio/SFX Object")]
public class at_SFXObject : MonoBehaviour
{
	#region VARIABLES
	// Logging
	private bool logging = false;
	
	// Inspector
	[Tooltip("The type of sound this audio object represents for mute controls as defined by the Scene Manager. Note that Music is available for musical 'stings', as opposed to looping music tracks, handled by the Music Manager.")]
	public SoundType soundType = SoundType.SFX;
	
	// Internal
	private AudioSource[] audioSources;
	#endregion
	
	void Awake () 
	{
        logging = Debug.isDebugBuild;
		// Every AudioSource on this object is muted together by Mute.
		audioSources = gameObject.GetComponents<AudioSource>();
		if (audioSources.Length == 0 && logging) Debug.LogWarning("--- SFXObject [Start] : " + this.gameObject + " is not a valid audio object as it has no Audio Source components attached. Will ignore.");
	}
	
	void Start () 
	{
		// Registration happens in Start, once a duplicate Scene Manager brought in by a scene load is
		// gone, so the kept one applies its mute settings.
		at_SceneManager sceneManager = FindObjectOfType(typeof(at_SceneManager)) as at_SceneManager;
		if (sceneManager != null) sceneManager.RegisterSFX(this);
		else if (logging) Debug.LogWarning("--- SFXObject [Start] : " + this.gameObject + " Scene Manager object not found in scene to register this SFX Object. Will ignore.");
	}
	
	public void Mute(bool mute)
	{
		foreach(AudioSource thisAudio in audioSources) thisAudio.mute = mute;
	}
	
	public enum SoundType { SFX, Music, Voice, Interface, Movie }
}
