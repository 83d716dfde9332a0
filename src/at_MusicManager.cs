/*
 * Cross-fades music between two looping 2D Audio Sources that Start adds to this object. MixClip
 * loads a named clip from Resources into the channel that is not the current target, then points
 * faderTarget at it. FadeOut does the same with no clip. Each Update calls SetFade until fader
 * reaches faderTarget, giving channel A a volume of 1 − fader and channel B a volume of fader.
 * MixClip and FadeOut need Start to have created the channels first.
 */
using UnityEngine;

/// <summary>
/// Attach to any game object to provide cross fading of audio between two Audio Sources as created at runtime at the same game object.
/// </summary>
[AddComponentMenu("Adventure Toolkit/Audio/Music Manager")]
public class at_MusicManager : MonoBehaviour 
{
	#region VARIABLES
	// Logging
	private bool logging = false;
	
	// Inspector
	[Tooltip("The relative rate at which the fader will transition between audio sources, expressed as a percentage per frame.")]
	public float faderSpeed = 0.05f;
	[Tooltip("The current position of the cross fader between two Audio Sources created here at runtime, which are used to mix music audio over time.")]
	public float fader;
	/// <summary>
	/// A fader of 0 means only channel A is heard and 1 means only channel B. When SetFade reaches
	/// exactly 0 or 1, it stops and clears the silent channel.
	/// </summary>
	[Tooltip("The target position of the fader. This is meant to be a number between zero and one, representing a percentage from the first Audio Source to the second.")]
	public float faderTarget;
	private AudioSource channelA;
	private AudioSource channelB;
	#endregion
	
	// Internal
	private bool audioMute;
	
	void Awake ()
	{
        logging = Debug.isDebugBuild;
	}
	
	void Start ()
	{
		if (faderSpeed <= 0)
		{
			if (logging) Debug.LogError("--- MusicManager [Start] : " + this.gameObject.name + " Fader Speed is invalid. It must be more than zero. Aborting.");
			this.enabled = false;
			return;
		}
		if (faderSpeed > 1 && logging) Debug.LogWarning("--- MusicManager [Start] : " + this.gameObject.name + " Fader Speed is invalid. It cannot be more than one. Will use Fader Speed of one.");
		InitChannels();
		SetFade();
	}
	
	void Update ()
	{
		if (fader != faderTarget) SetFade();
	}
	
	public void MuteAudio(bool mute)
	{
		audioMute = mute;
		// Before Start makes the channels the mute is only saved; Start applies it to them.
		if (channelA == null) return;
		if (!mute && channelA.clip != null) channelA.mute = false;
		else channelA.mute = mute;
		if (!mute && channelB.clip != null) channelB.mute = false;
		else channelB.mute = mute;
	}
	
	public void MixClip(string clipName)
	{
		if (clipName == "" || !enabled) return;
		// A faderTarget of 1 means channel B holds the incoming or current music. A request for
		// the clip already on the current channel is dropped rather than cross-fading into a
		// duplicate.
		if (faderTarget == 1f && channelB.clip != null && channelB.clip.name == clipName) return;
		if (faderTarget != 1f && channelA.clip != null && channelA.clip.name == clipName) return;
		if (faderTarget == 1f) 
		{
			// The fader is snapped to 1 so channel A starts the new clip at zero volume while B
			// fades out.
			fader = 1f;
			channelA.clip = (AudioClip)Resources.Load(clipName);
			if (channelA.clip == null && logging) Debug.LogWarning("--- MusicManager [MixClip] : " + this.gameObject.name + " ChannelA failed to load clip '" + clipName  + "'. Ensure this clip is found within a folder named Resources to allow dynamic loading. Will fade to empty clip.");
			channelA.Play();
			faderTarget = 0f;
		}
		else 
		{
			channelB.clip = (AudioClip)Resources.Load(clipName);
			if (channelB.clip == null && logging) Debug.LogWarning("--- MusicManager [MixClip] : " + this.gameObject.name + " ChannelB failed to load clip '" + clipName  + "'. Ensure this clip is found within a folder named Resources to allow dynamic loading. Will fade to empty clip.");
			channelB.Play();
			faderTarget = 1f;
		}
	}
	
	public void FadeOut()
	{
		if (!enabled) return;
		// Clearing the incoming channel's clip and targeting it fades the current music toward
		// silence.
		if (faderTarget == 1f) 
		{
			fader = 1f;
			channelA.clip = null;
			faderTarget = 0f;
		}
		else 
		{
			channelB.clip = null;
			faderTarget = 1f;
		}
	}
	
	private void InitChannels()
	{
		// Create both Audio Sources used for cross fading
		channelA = gameObject.AddComponent<AudioSource>();
		channelB = gameObject.AddComponent<AudioSource>();
		channelA.spread = 0f;
		channelA.spatialBlend = 0f;
		channelA.rolloffMode = AudioRolloffMode.Linear;
		channelA.loop = true;
		channelA.volume = 1f;
		channelB.spread = 0f;
		channelB.spatialBlend = 0f;
		channelB.rolloffMode = AudioRolloffMode.Linear;
		channelB.loop = true;
		channelB.mute = true;
		channelB.volume = 0f;
	}
	
	private void SetFade()
	{
		float numDiff;
		if (!channelA.isPlaying) channelA.Play();
		if (!channelB.isPlaying) channelB.Play();
		if (audioMute) channelA.mute = true;
		else channelA.mute = false;
		if (audioMute) channelB.mute = true;
		else channelB.mute = false;
		// Each step moves fader by a fraction faderSpeed of the remaining distance. For example,
		// at speed 0.05 from 0 toward 1 it goes to 0.05, then 0.0975, and snaps to 1 once less
		// than 0.05 remains.
		numDiff = Mathf.Abs(fader - faderTarget);
		faderSpeed = Mathf.Clamp(faderSpeed, 0f, 1f);
		// A speed changed to zero or below after Start would stall the fader, so it is raised to
		// 0.001.
		if (faderSpeed == 0f) faderSpeed = 0.001f;
		if (fader < faderTarget) fader += (numDiff * faderSpeed);
		else fader -= (numDiff * faderSpeed);
		if (Mathf.Abs(fader - faderTarget) < faderSpeed) 
		{
			fader = faderTarget;
			// The channel left silent is stopped and emptied, ready for MixClip to load the next
			// clip into it.
			if (fader == 1f) 
			{
				channelA.mute = true;
				channelA.Stop();
				channelA.clip = null;
			}
			else if (fader == 0f) 
			{
				channelB.mute = true;
				channelB.Stop();
				channelB.clip = null;
			}
		}
		channelA.volume = 1f - fader;
		channelB.volume = fader;
	}
}
