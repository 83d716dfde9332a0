// Stand-in for the engine: audio sources and clips. Nothing is heard; a source keeps the clock
// of what it plays.
namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public sealed class AudioClip : Object
	{
		public float length { get; private set; }

		/// <summary>A clip of lengthSamples samples at frequency samples a second.</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	public sealed class AudioListener : Behaviour { }

	/// <summary>Plays for clip length / |pitch| seconds of game time unless it loops.</summary>
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public float spread;
		public float spatialBlend;
		public AudioRolloffMode rolloffMode;

		[System.NonSerialized] bool playing;
		[System.NonSerialized] bool paused;
		[System.NonSerialized] internal float playedTime;

		public bool isPlaying { get { return playing && !paused; } }

		/// <summary>Plays from the start, or resumes a paused source where it was paused.</summary>
		public void Play()
		{
			if (!isActiveAndEnabled || clip == null) return;
			if (!paused) playedTime = 0f;
			playing = true;
			paused = false;
		}

		public void Pause() { paused = playing; }

		public void Stop()
		{
			playing = false;
			paused = false;
			playedTime = 0f;
		}

		/// <summary>The audio clock: called once a frame with the frame's game time.</summary>
		internal void Advance(float deltaTime)
		{
			if (!isPlaying) return;
			playedTime += deltaTime;
			if (!loop && playedTime >= clip.length / System.Math.Abs(pitch)) Stop();
		}

		internal override void OnEngineEnable() { if (playOnAwake && clip != null) Play(); }
		internal override void OnEngineDisable() { Stop(); }
	}
}
