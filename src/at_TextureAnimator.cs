using UnityEngine;

/// <summary>
/// Plays animTextures in order on animMaterial's main texture, one frame every animInterval
/// seconds; only one active animator per material is allowed.
/// </summary>
[AddComponentMenu("Adventure Toolkit/Action/Texture Animator")]
public class at_TextureAnimator : MonoBehaviour 
{
	[Tooltip("The time in seconds between frames of the texture animation.")]
	public float animInterval = 0.2f;

	[Tooltip("A list of Textures to be displayed in sequence.")]
	public Texture[] animTextures;

	[Tooltip("The Material to display this animation. The base texture for this Material should be set to the first Texture of the sequence.")]
	public Material animMaterial;

	[Tooltip("If true will continue to repeat this animation sequence from the beginning. If false, will stop once the sequence is complete.")]
	public bool loop;

	[Tooltip("Optional object to activate upon completing the sequence.")]
	public GameObject activateOnComplete;

	[Tooltip("If true, will deactivate this game object upon completing the sequence and replay the sequence upon reactivation. If false, this component will be disabled instead. However, if Loop is true, this control will be ignored.")]
	public bool resetOnComplete;

	bool logging = false;

	float animTimer;
	int animNum;

	void Awake()
	{
		logging = Debug.isDebugBuild;
	}

	/// <summary>
	/// Runs before Start, so a reactivated non-looping animator starts again from frame 0 on its
	/// first Update.
	/// </summary>
	void OnEnable()
	{
		//If we are not looping, we must be repeating. Reset the Texture so the animation will restart on reactivation.
		if (!loop)
			animNum = -1;

		// Other animators sharing this material have their whole game object deactivated, not just
		// the component; the last one enabled wins.
		at_TextureAnimator[] animators = FindObjectsOfType(typeof (at_TextureAnimator)) as at_TextureAnimator[];
		foreach (at_TextureAnimator target in animators) 
		{
			//Skip this active object.
			if (target != this)
			{
				//Look for other active objects animating this material.
				if (target.animMaterial == animMaterial)
				{
					//Only one moving texture per material.
					target.gameObject.SetActive(false);
				}
			}
		}
	}

	void Start()
	{
		if (animInterval <= 0)
		{
			if (logging)
				Debug.LogWarning("--- Texture Animator [Start] : " + gameObject.name + " Anim Interval value is invalid. Will set to 0.5f.");

			animInterval = 0.5f;
		}

		// A null array throws here rather than logging; only an empty array is caught.
		if (animTextures.Length < 1)
		{
			if (logging)
				Debug.LogError("--- Texture Animator [Start] : " + gameObject.name + " Anim Textures list is empty. Aborting.");

			enabled = false;
		}

		if (animMaterial == null)
		{
			if (logging)
				Debug.LogError("--- Texture Animator [Start] : " + gameObject.name + " Anim Material is missing. Aborting.");

			enabled = false;
		}
		
		if (resetOnComplete && loop)
		{
			if (logging)
				Debug.LogWarning("--- Texture Animator [Start] : " + gameObject.name + " Reset On Complete is true, yet Loop is also true. Will ignore.");
		}
	}

	void Update()
	{
		float thisTime = Time.timeSinceLevelLoad;

		// animTimer starts at 0, so the first frame is shown on the very first Update.
		if (thisTime > animTimer)
		{
			animTimer = thisTime + animInterval;			
			// animNum starts at -1 after OnEnable, so this first increment lands on frame 0.
			animNum++;

			//Are we done?
			if (animNum > animTextures.Length - 1)
			{
				//Activate the other object.
				if (activateOnComplete != null)
					activateOnComplete.SetActive(true);

				// activateOnComplete is activated every time a looping sequence wraps, not only
				// once.
				if (loop)
				{
					//Back to the first texture.
					animNum = 0;
				}
				else
				{
					//Ensure we stop at the last texture.
					animNum = animTextures.Length - 1;

					//Deactivate this control, if we are done.
					if (resetOnComplete)
						gameObject.SetActive(false);
					else
						enabled = false;
				}
			}
			
			// Also guards the case where Start disabled the component but Update ran in the same
			// frame.
			if (animMaterial != null)
				animMaterial.mainTexture = animTextures[animNum];
		}
	}
}
