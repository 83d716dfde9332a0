using UnityEngine;
using System;

/// <summary>
/// Runs each Fade Event in turn. Each one waits fadeDelay, then fades its lights over fadeDuration
/// from a saved intensity to targetIntensity. When all events are done, it activates
/// activateOnComplete and disables itself or its object.
/// </summary>
[AddComponentMenu("Adventure Toolkit/Action/Light Fader")]
public class at_LightFader : MonoBehaviour {

	/// <summary>
	/// A list of light fade events to perform in sequence.
	/// </summary>
	[Tooltip("A list of light fade events to perform in sequence.")]
	public FadeGroup[] fadeEvents;

	/// <summary>
	/// Optional object to activate upon completion of all Fade Events.
	/// </summary>
	[Tooltip("Optional object to activate upon completion of all Fade Events.")]
	public GameObject activateOnComplete;

	/// <summary>
	/// If true, will deactivate this game object upon completion of all Fade Events. If false, this component will be disabled instead.
	/// </summary>
	[Tooltip("If true, will deactivate this game object upon completion of all Fade Events. If false, this component will be disabled instead.")]
	public bool resetOnComplete;
	
	private float birthTime;
	private int currentEvent;
	private bool logging;
	
	[Serializable]
	public class FadeGroup {
		
		/// <summary>
		/// Optional name of this fade event. This will overwrite the generic 'Element' default label.
		/// </summary>
		[Tooltip("Optional name of this fade event. This will overwrite the generic 'Element' default label.")]
		public string eventLabel;
		
		/// <summary>
		/// A list of lights to fade as a single group.
		/// </summary>
		[Tooltip("A list of lights to fade as a single group.")]
		public GameObject[] lightObjects;
		
		/// <summary>
		/// The Light Intensity this group will fade to. Each Light Object in this group will fade from the same intensity value, that of the first Light Object. Typically, lights should therefore be grouped if they are intended to share the same intensity value when this Fade Event begins.
		/// </summary>
		[Tooltip("The Light Intensity this group will fade to. Each Light Object in this group will fade from the same intensity value, that of the first Light Object. Typically, lights should therefore be grouped if they are intended to share the same intensity value when this Fade Event begins.")]
		public float targetIntensity;
		
		/// <summary>
		/// Time in seconds from beginning of this Fade Event until the fade starts.
		/// </summary>
		[Tooltip("Time in seconds from beginning of this Fade Event until the fade starts.")]
		public float fadeDelay;
		
		/// <summary>
		/// The duration of the fade in seconds.
		/// </summary>
		[Tooltip("The duration of the fade in seconds.")]
		public float fadeDuration;
		
		/// <summary>
		/// Optional rate of fade over time. If not defined, will interpolate linearly.
		/// </summary>
		[Tooltip("Optional rate of fade over time. If not defined, will interpolate linearly.")]
		public AnimationCurve fadeInterpolation; // optional animation curve for ease-in/out
		
		/// <summary>
		/// Runtime state, set when the event begins and not meant for editing.
		/// </summary>
		[HideInInspector]
		public float savedIntensity;
	
	}	
	
	private void Awake(){
		logging = Debug.isDebugBuild;
	}
	
	/// <summary>
	/// Every enable restarts from the first event with a fresh clock, fading from the first light's
	/// present intensity.
	/// </summary>
	private void OnEnable(){
		ResetBirthTime();
		currentEvent = 0;
		Light l = fadeEvents.Length > 0 && fadeEvents[0].lightObjects.Length > 0 && fadeEvents[0].lightObjects[0] != null ? fadeEvents[0].lightObjects[0].GetComponent<Light>() : null;
		if (l != null) fadeEvents[0].savedIntensity = l.intensity;
	}
	
	private void Start(){
		// Validity check
		Light l = null;
		if (fadeEvents.Length < 1) {
			if (logging) Debug.LogError("--- LightFader [Start] : " + gameObject.name + " has no Fade Events. Aborting.");
			enabled = false;
		} else {
			// Check for problem objects
			for (int i = 0; i < fadeEvents.Length; i ++){
				if (fadeEvents[i].lightObjects.Length < 1){
					if (logging) Debug.LogWarning("--- LightFader [Start] : " + gameObject.name + " Fade Event " + fadeEvents[i].eventLabel + " has no Light Objects. Will ignore.");
				}else{
					for (int j = 0; j < fadeEvents[i].lightObjects.Length; j ++){
						if (fadeEvents[i].lightObjects[j] == null) {
							if (logging) Debug.LogError("--- LightFader [Start] : " + gameObject.name + " Fade Event " + fadeEvents[i].eventLabel + " Light Object at Element " + j + " is missing. Aborting.");
							enabled = false;
						}else{
							if (fadeEvents[i].lightObjects[j].GetComponent<Light>() == null && logging){
								Debug.LogWarning("--- LightFader [Start] : " + gameObject.name + " Fade Event " + fadeEvents[i].eventLabel + " Light Object " + fadeEvents[i].lightObjects[j].gameObject.name + " has no Light component attached. Will ignore.");
							}
						}
					}				
				}
			}
		}
		
		// Save light values from first fade event
		if (enabled){
			for (int j = 0; j < fadeEvents[currentEvent].lightObjects.Length; j ++){
				l = fadeEvents[currentEvent].lightObjects[0].GetComponent<Light>();
			}
			// Only the first light's intensity is saved. Every light in the group fades from that
			// single value.
			if (fadeEvents[currentEvent].lightObjects.Length > 0 && l != null) fadeEvents[currentEvent].savedIntensity = l.intensity;
			
			// Save light values from other lights in first fade event
			for (int j = 0; j < fadeEvents[currentEvent].lightObjects.Length; j ++){
				l = fadeEvents[currentEvent].lightObjects[j].GetComponent<Light>();
			}
			
			ResetBirthTime();
		}
	}
	
	private void ResetBirthTime(){
		birthTime = Time.timeSinceLevelLoad;
	}
	
	private float Now(){
		float dt = Time.timeSinceLevelLoad - birthTime;
		if (dt < 0f) {
			ResetBirthTime(); // Game paused - start over to make sure events re-trigger
			dt = 0f;
		}
		return dt;
	}
	
	private void Update(){
		Light l = null;
		float now = Now();
		// Nothing changes until this event's delay has passed on the clock, which restarts for
		// each event.
		if (now < fadeEvents[currentEvent].fadeDelay) return;
		
		// With zero duration no intensity is written, and the event ends as soon as its delay has
		// passed.
		if (fadeEvents[currentEvent].fadeDuration > 0f){
			// Fraction of the fade done. For example, with delay 1, duration 2 and now = 2, norm
			// is 0.5. A saved intensity of 1 and a target of 3 then give 2. A curve with keys
			// remaps norm before use.
			float norm = Mathf.Min((now - fadeEvents[currentEvent].fadeDelay) / fadeEvents[currentEvent].fadeDuration, 1f);
			if (fadeEvents[currentEvent].fadeInterpolation != null && fadeEvents[currentEvent].fadeInterpolation.keys.Length > 0) norm = fadeEvents[currentEvent].fadeInterpolation.Evaluate(norm);
			
			for (int j = 0; j < fadeEvents[currentEvent].lightObjects.Length; j ++){
				float savedVal = fadeEvents[currentEvent].savedIntensity;
				l = fadeEvents[currentEvent].lightObjects[j].GetComponent<Light>();
				if (l != null) l.intensity = savedVal + (norm * (fadeEvents[currentEvent].targetIntensity - savedVal));
			}
		}
		
		if (now > fadeEvents[currentEvent].fadeDelay + fadeEvents[currentEvent].fadeDuration){ 
			currentEvent ++;
			
			// After the last event, activateOnComplete is set active, then this object is
			// deactivated or the component disabled.
			if (currentEvent == fadeEvents.Length){ // All fade events complete
				if (activateOnComplete != null) activateOnComplete.SetActive(true);
				if (resetOnComplete) gameObject.SetActive(false);
				else enabled = false;
			} else {
				// The clock restarts so the next event's fadeDelay counts from the end of this
				// one.
				ResetBirthTime(); // Get ready for next event
				
				// Save light values from next fade event
				for (int j = 0; j < fadeEvents[currentEvent].lightObjects.Length; j ++){
					l = fadeEvents[currentEvent].lightObjects[0].GetComponent<Light>();
				}
				// The start intensity is captured only when the event begins, so it includes any
				// changes made by earlier events.
				if (fadeEvents[currentEvent].lightObjects.Length > 0 && l != null) fadeEvents[currentEvent].savedIntensity = l.intensity;
			}
			
		}
		
	}
	
}
