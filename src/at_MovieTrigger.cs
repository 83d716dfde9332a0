/*
 * Applies one playback action (Play, Pause, Stop or Replay) to the MovieTexture on a screen
 * object's material and to a matching AudioSource. Start checks the screen and chooses the audio
 * source: the speaker object's if one is given, otherwise the screen's, adding one where it is
 * missing. On the first Update after activation, DoAction copies the movie's audio clip into that
 * source and runs the action on both. It then deactivates the object or disables the component, so
 * the action runs once per activation.
 */
using UnityEngine;

[AddComponentMenu("Adventure Toolkit/Cinematic/Movie Trigger")]
public class at_MovieTrigger : MonoBehaviour
{
	// ------------------------------------------------------------------------
	// ENUM : Movie Action
	// ------------------------------------------------------------------------

	public enum MovieAction {Play, Pause, Stop, Replay};
	
	
	// ------------------------------------------------------------------------
	// VARIABLES
	// ------------------------------------------------------------------------
	
	[Tooltip ("The object whose Renderer is to display the movie. This Renderer's Material main texture must be of type MovieTexture to be valid. This can be created by dragging the movie reference onto the object.")]
	public GameObject movieScreen;
	
	[Tooltip ("The movie action to trigger. Note that Stop will both stop and rewind the movie.")]
	public MovieAction movieAction;

	[Tooltip ("An optional object whose Audio Source is to play the audio with the movie. If not specified, at runtime this will default to the Movie Screen object and an Audio Source will be added automatically.")]
	public GameObject movieSpeaker;
	
	[Tooltip ("If true, will deactivate this game object upon completion of the Movie Action and repeat the action upon re-activation. If false, will disable this component instead.")]
	public bool resetOnTrigger;
	
	/// <summary>
	/// Read again from the screen's material on each action.
	/// </summary>
	private MovieTexture movieTexture;
	
	/// <summary>
	/// Chosen once in Start; it receives the movie's audioClip before every action.
	/// </summary>
	private AudioSource movieAudio;
	
	private bool logging;
	
	private bool triggered;


	// ------------------------------------------------------------------------
	// Awake loop. Define logging.
	// ------------------------------------------------------------------------
	
	void Awake ()
	{
		logging = Debug.isDebugBuild;
	}
	
	
	// ------------------------------------------------------------------------
	// Start loop. Check that data is not invalid. Get audio source if available - add one if not.
	// ------------------------------------------------------------------------
	
	void Start ()
	{
		// The checks run in order and stop at the first failure; a component disabled here never
		// reaches DoAction.
		if (movieScreen == null)
		{
			if (logging) Debug.LogError ("--- Movie Trigger [Start] : " + gameObject.name + " Movie Screen is missing. Aborting.");
			enabled = false;
		}
		else if (movieScreen.GetComponent<Renderer>() == null || movieScreen.GetComponent<Renderer>().material == null || movieScreen.GetComponent<Renderer>().material.mainTexture == null)
		{
			if (logging) Debug.LogError ("--- Movie Trigger [Start] : " + gameObject.name + " Movie Screen is invalid. It requires a renderer with a valid material assigned. Aborting.");
			enabled = false;
		}
		else if (movieScreen.GetComponent<Renderer>().material.mainTexture.GetType() != typeof(MovieTexture))
		{
			if (logging) Debug.LogError ("--- Movie Trigger [Start] : " + gameObject.name + " Movie Screen is invalid. The main texture needs to be of type Movie Texture. Aborting.");
			enabled = false;
		}
		else if (movieSpeaker != null)
		{
			if (movieSpeaker.GetComponent<AudioSource>() != null) movieAudio = movieSpeaker.GetComponent<AudioSource>();
			else
			{
				if (logging) Debug.LogWarning ("--- Movie Trigger [Start] : " + gameObject.name + " Movie Speaker is missing a required Audio Source component. One will be created.");
				movieAudio = movieSpeaker.AddComponent<AudioSource>();
			}
		}
		else if (movieScreen.GetComponent<AudioSource>() == null)
		{
			// With no speaker, the screen object itself plays the audio.
			if (logging) Debug.LogWarning ("--- Movie Trigger [Start] : " + gameObject.name + " Movie Screen is missing a required Audio Source component. One will be created.");
			movieAudio = movieScreen.AddComponent<AudioSource>();
		}
		else movieAudio = movieScreen.GetComponent<AudioSource>();
	}
	
	
	// ------------------------------------------------------------------------
	// Update loop. If movie action has been triggered, do nothing. Otherwise, do action.
	// ------------------------------------------------------------------------
	
	void Update ()
	{
		// DoAction always ends by disabling the component or deactivating its object, so the
		// action runs on the first frame of each activation.
		if (!triggered) DoAction ();
	}
	
	
	// ------------------------------------------------------------------------
	// DoAction method. Play, Pause, Stop or Replay.
	// ------------------------------------------------------------------------
	
	void DoAction ()
	{
		// The texture is fetched again here, so a material change made after Start is picked up;
		// if it is no longer a MovieTexture the component disables itself.
		movieTexture = movieScreen.GetComponent<Renderer>().material.mainTexture as MovieTexture;
		
		// Assigning the clip before every action keeps the audio matched to the current movie
		// texture.
		if (movieTexture != null) movieAudio.clip = movieTexture.audioClip;
		else
		{
			if (logging) Debug.LogError ("--- Movie Trigger [DoAction] : " + gameObject.name + " Movie Screen main texture is missing or invalid as a type Movie Texture. Aborting.");
			enabled = false;
			return;
		}
		
		switch (movieAction)
		{
			case MovieAction.Play:
				movieTexture.Play ();
				movieAudio.Play ();
				break;
			case MovieAction.Pause:
				movieTexture.Pause ();
				movieAudio.Pause ();
				break;
			case MovieAction.Stop:
				movieTexture.Stop ();
				movieAudio.Stop ();
				break;
			case MovieAction.Replay:
				// Stop rewinds both the movie and the audio, so the following Play calls restart
				// from the beginning.
				movieTexture.Stop ();
				movieAudio.Stop ();
				movieTexture.Play ();
				movieAudio.Play ();
				break;
		}
		
		// The object is switched off and the action runs again the next time it is activated;
		// Start does not run again, so the chosen audio source is kept.
		if (resetOnTrigger) 
		{
			gameObject.SetActive (false);
			triggered = false;
		}
		else enabled = false;
	}
}
