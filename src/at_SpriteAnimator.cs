/*
 * Steps a sprite renderer through a list of sprites at a fixed interval, either looping or
 * stopping on the last frame. When enabled, it deactivates the game objects of all other animators
 * targeting the same renderer, so one sequence drives it at a time. Update advances a frame index
 * each time level time passes the next-frame timestamp. On running past the end it activates an
 * optional object, then wraps around, or holds the last frame and deactivates or disables itself.
 */
using UnityEngine;

[AddComponentMenu("Adventure Toolkit/Action/Sprite Animator")]

public class at_SpriteAnimator : MonoBehaviour {
	
	[Tooltip("A list of Sprites to be displayed in sequence.")]
	public Sprite[] animSprites;
	[Tooltip("The Sprite Renderer to display this animation. This renderer should be set to the first Sprite of the sequence.")]
	public SpriteRenderer spriteRenderer;
	[Tooltip("The time in seconds between frames of the sprite animation.")]
	public float animInterval = 0.2f;
	[Tooltip("If true will continue to repeat this animation sequence from the beginning. If false, will stop once the sequence is complete.")]
	public bool loop;
	[Tooltip("Optional object to activate upon completing the sequence.")]
	public GameObject activateOnComplete;
	[Tooltip("If true, will deactivate this game object upon completing the sequence and replay the sequence upon reactivation. If false, this component will be disabled instead. However, if Loop is true, this control will be ignored.")]
	public bool resetOnComplete;
	
	private bool logging;
	private float animTimer;
	private int animNum;
	
	void Awake(){
		logging = Debug.isDebugBuild;
	}

	// Deactivate sprite animators with the same sprite renderer as this
	void OnEnable(){
		// Index -1 makes the next tick show frame 0; looping animators keep their index, so
		// reactivation continues where they stopped.
		if(!loop) animNum = -1;
		at_SpriteAnimator[] animators = (at_SpriteAnimator[])FindObjectsOfType(typeof(at_SpriteAnimator));
		foreach(at_SpriteAnimator animator in animators){
			if(animator != this && animator.spriteRenderer == spriteRenderer){
				animator.gameObject.SetActive(false);
			}
		}
	}
	
	void Start() {
		if(animInterval <= 0){
			if(logging) Debug.LogWarning("--- Sprite Animator [Start] : " + gameObject.name + " Anim Interval value is invalid. Will set to 0.5f.");
			animInterval = 0.5f;
		}
		if(animSprites.Length < 1){
			if(logging) Debug.LogError("--- Sprite Animator [Start] : " + gameObject.name + " Anim Sprites list is empty. Aborting.");
			enabled = false;
		}
		if(spriteRenderer == null){
			if(logging) Debug.LogError("--- Sprite Animator [Start] : " + gameObject.name + " Sprite Renderer is missing. Aborting.");
			enabled = false;
		}
		if(resetOnComplete && loop){ 
			if(logging) Debug.LogWarning("--- Sprite Animator [Start] : " + gameObject.name + " Reset On Complete is true, yet Loop is also true. Will ignore.");
		}
	}
	
	void Update () {
		float now = Time.timeSinceLevelLoad;
		// animTimer starts at 0, so the first frame appears at once. Example: interval 0.2 with 3
		// sprites shows frames 0, 1 and 2 about 0.2 s apart, and the fourth tick completes the
		// sequence.
		if(now > animTimer) {
			animTimer = now + animInterval;
			animNum++;
			if(animNum > animSprites.Length - 1){
				if(activateOnComplete != null) activateOnComplete.SetActive (true); // Activate Another object on completion.
				if(loop) animNum = 0;
				else {
					animNum = animSprites.Length - 1;
					if(resetOnComplete) gameObject.SetActive(false); 
					else enabled = false;
				}
			}
			if(spriteRenderer != null) spriteRenderer.sprite = animSprites[animNum];
		}
	}
}
