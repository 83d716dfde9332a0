/*
 * Plays a particle system once, plays it looping, or stops it, after a delay counted from Start
 * or, with resetOnTrigger, from each re-enable. Update polls Now against the delay and calls
 * DoParticleAction. That method sets the loop flag through the main module before playing. It then
 * deactivates the object or disables the component, so the action runs once per activation.
 */
using UnityEngine;

[AddComponentMenu("Adventure Toolkit/Action/Particle Trigger")]

public class at_ParticleTrigger : MonoBehaviour {

	[Tooltip("The particle system to trigger and act upon.")]
	public ParticleSystem particleSystemObject;
	public enum ParticleAction { Play, Loop, Stop };
	[Tooltip("The action to perform on the Particle System Object.")]
	public ParticleAction particleAction;
	[Tooltip("The amount of time in seconds between the activation of this trigger and the action performed.")]
	public float actionDelay;
	[Tooltip("If true, this tool with be deactivated upon completion of the action. If false, this tool with be disabled instead.")]
	public bool resetOnTrigger;
	
	private bool logging;
	private float birthTime;
	
	void Awake(){
		logging = Debug.isDebugBuild;
	}
	
	void OnEnable(){
		if(resetOnTrigger) ResetBirthTime();
	}
	
	void Start() {
		if (particleSystemObject == null) {
			if (logging) Debug.LogError("--- ParticleTrigger [Start] : " + gameObject.name + " Particle System Object not defined. Aborting.");
			enabled = false;
		}
		// A negative delay is only reported, not changed; because Update compares with >=, such a
		// delay just fires on the first frame.
		if(actionDelay < 0){
			if(logging) Debug.LogWarning("--- ParticleTrigger [Start] : " + gameObject.name + " Action Delay is invalid. Will ignore.");
		}
		if(enabled) ResetBirthTime();
	}

	// Reset the time reference for the effect over time.
	void ResetBirthTime() {
		birthTime = Time.timeSinceLevelLoad; // Logical overall time
	}
	
	float Now() {
		float time = Time.timeSinceLevelLoad - birthTime;
		if(time < 0){ // Time dropped, likely level restart - Force reset!
			ResetBirthTime();
			time = 0;
		}
		return time;
	}

	// Update is called once per frame
	void Update () {
		// This test uses >= rather than the strict test of the parent and teleport triggers, so a
		// zero delay fires on the first Update, when elapsed time is 0.
		if(Now() >= actionDelay) {
			DoParticleAction();
		}
	}

	void DoParticleAction () {
		ParticleSystem.MainModule mainModule = particleSystemObject.main;
		switch(particleAction){
			case ParticleAction.Play:
				mainModule.loop = false;
				particleSystemObject.Play();
				break;
			case ParticleAction.Loop:
				mainModule.loop = true;
				particleSystemObject.Play();
				break;
			case ParticleAction.Stop:
				particleSystemObject.Stop();
				break;
		}
		if(resetOnTrigger) gameObject.SetActive (false); 
		else enabled = false;
	}
}
