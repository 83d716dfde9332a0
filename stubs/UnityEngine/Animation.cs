// Stand-in for the engine: legacy animation. Clips are not sampled; the component keeps which
// clip plays and for how long.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		public float length = 1f;
	}

	public sealed class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
		[System.NonSerialized] string playing;

		public void AddClip(AnimationClip clip, string newName) { clips[newName] = clip; }

		public bool IsPlaying(string name) { return playing == name; }

		/// <summary>Plays the clip added under the name; false when there is none.</summary>
		public bool Play(string animation)
		{
			if (!clips.ContainsKey(animation)) return false;
			playing = animation;
			return true;
		}

		public void CrossFade(string animation) { Play(animation); }
	}
}
