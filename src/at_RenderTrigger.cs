/*
 * Blends skybox, ambient light and fog from the values captured at Start toward configured targets
 * over changeDuration seconds, beginning after changeDelay. Start snapshots the current ambient
 * and fog settings. It also builds a blend material holding the old six-sided skybox faces in one
 * texture set and the new faces in the other. Each Update turns elapsed time into a 0 to 1
 * progress value and passes it to DoChange, which drives the shader blend factor and lerps colors
 * and fog values. Past the end, DoChange(1) swaps in the real target skybox and the component
 * disables itself.
 */
using UnityEngine;

[AddComponentMenu("Adventure Toolkit/Action/Render Trigger")]

public class at_RenderTrigger : MonoBehaviour {
	// Skybox
	[Tooltip("If true, will blend the current skybox to Skybox Material. Note this feature will only blend 6-sided skyboxes, not cube map or procedural skyboxes.")]
	public bool changeSkybox;
	[Tooltip("The material to blend for the skybox.")]
	public Material skyboxMaterial;
	
	// Ambient Light
	[Tooltip("If true, will blend the ambient light from the current color to Ambient Light Color.")]
	public bool changeAmbientLight;
	[Tooltip("The color to blend to the ambient light.")]
	public Color ambientLightColor;
	
	// Fog
	[Tooltip("If true, will blend the fog values from the current to the Fog specifications.")]
	public bool changeFog;
	[Tooltip("Target fog settings for the blend.")]
	public fogSpecs fog;
	
	// Rendering properties
	[Tooltip("Time in seconds from activation of this tool until the render settings blend will begin.")]
	public float changeDelay;
	[Tooltip("The duration of the render settings blend.")]
	public float changeDuration;
	
	private float birthTime;
	/// <summary>
	/// Captured once at Start; every blend step lerps from these snapshots, not from the live
	/// settings, so each value moves linearly over the blend.
	/// </summary>
	private Color oldAmbientLight;
	private fogSpecs oldFog;
	
	private bool logging;
	// Required for shader interface
	[HideInInspector]
	public Material blendedSkybox;

	void Awake(){
		logging = Debug.isDebugBuild;
	}

	// Use this for initialization
	void Start () {
		if(changeSkybox && skyboxMaterial == null){
			if(logging) Debug.LogError("--- RenderTrigger [Start] : " + gameObject.name + " set to blend skybox but missing Skybox Material. Aborting.");
			enabled = false;
		} 
		// The blend reads its source faces from the current skybox, so one must exist. A failed
		// check disables the component, but Start still goes on to build the rest of its state.
		if(changeSkybox && RenderSettings.skybox == null){
			if(logging) Debug.LogError("--- RenderTrigger [Start] : " + gameObject.name + " set to blend skybox but no Skybox Material is current configured under Edit -> RenderSettings. Aborting.");
			enabled = false;
		}
		
		// initialize ambient light capture
		oldAmbientLight = RenderSettings.ambientLight;
		
		// initialize fog capture
		oldFog = new fogSpecs();
		oldFog.fogColor = RenderSettings.fogColor;
		oldFog.fogDensityExp = RenderSettings.fogDensity;
		// Linear start and end distances and exponential density are all captured, so whichever
		// mode the target uses has prior values to blend from.
		oldFog.fogNearLinear = RenderSettings.fogStartDistance;
		oldFog.fogFarLinear = RenderSettings.fogEndDistance;
		
		// initialize skybox
		blendedSkybox = new Material (Shader.Find ("Utility/Shader/at_BlendSkybox"));
		if(blendedSkybox == null){ 
			if(logging) Debug.LogError("--- RenderTrigger [Start] : " + gameObject.name + " failed to load required utility shader Blend Skybox. Aborting.");
			enabled = false;
		}
		blendedSkybox.name = "skyboxBlend";
		Material oldSkybox = RenderSettings.skybox;
		if(oldSkybox != null && skyboxMaterial != null) {
			// Only materials exposing _FrontTex are treated as six-sided; otherwise that side's
			// texture set on the blend material is left unset.
			if(oldSkybox.GetTexture("_FrontTex") != null) {
				blendedSkybox.SetTexture("_TexSF", oldSkybox.GetTexture ("_FrontTex"));
				blendedSkybox.SetTexture("_TexSB", oldSkybox.GetTexture ("_BackTex"));
				blendedSkybox.SetTexture("_TexSL", oldSkybox.GetTexture ("_LeftTex"));
				blendedSkybox.SetTexture("_TexSR", oldSkybox.GetTexture ("_RightTex"));
				blendedSkybox.SetTexture("_TexSU", oldSkybox.GetTexture ("_UpTex"));
				blendedSkybox.SetTexture("_TexSD", oldSkybox.GetTexture ("_DownTex"));
			}
			if(skyboxMaterial.GetTexture("_FrontTex") != null) {
				blendedSkybox.SetTexture("_TexEF", skyboxMaterial.GetTexture ("_FrontTex"));
				blendedSkybox.SetTexture("_TexEB", skyboxMaterial.GetTexture ("_BackTex"));
				blendedSkybox.SetTexture("_TexEL", skyboxMaterial.GetTexture ("_LeftTex"));
				blendedSkybox.SetTexture("_TexER", skyboxMaterial.GetTexture ("_RightTex"));
				blendedSkybox.SetTexture("_TexEU", skyboxMaterial.GetTexture ("_UpTex"));
				blendedSkybox.SetTexture("_TexED", skyboxMaterial.GetTexture ("_DownTex"));
			}
			// At blend 0 only the old faces show, so swapping this material in later causes no
			// visible jump.
			blendedSkybox.SetFloat ("_Blend", 0f);
		} 
		ResetBirthTime();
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
		float time = Now();
		if(time <= changeDelay) return;
		// Past delay plus duration, progress is pinned to exactly 1. Example: delay 2 and duration
		// 4; at time 5 progress is (5 - 2) / 4 = 0.75, and after time 6 DoChange(1) finishes the
		// blend.
		if(time > changeDelay + changeDuration){
			DoChange(1);
			enabled = false;
		}
		else{
			// The blend material is installed only once blending is under way and a skybox is set,
			// and is installed again only if something else replaced it.
			if(changeSkybox && RenderSettings.skybox != null && RenderSettings.skybox != blendedSkybox) RenderSettings.skybox = blendedSkybox;
			if(changeFog && RenderSettings.fogMode != fog.fogMode) RenderSettings.fogMode = fog.fogMode;			// fog mode change
			DoChange((time - changeDelay) / changeDuration);
		}
	}
	
	void DoChange(float progress){
		if(changeSkybox){
			// Exactly 1 arrives only through the final DoChange(1) call, which replaces the blend
			// material with the real target skybox.
			if(progress < 1f) blendedSkybox.SetFloat("_Blend", progress);
			else if(progress == 1f) RenderSettings.skybox = skyboxMaterial;
		} 
			
		if(changeAmbientLight){
			Color lerpedColor = Color.Lerp(oldAmbientLight, ambientLightColor, progress);
			RenderSettings.ambientLight = lerpedColor;
		}
		if(changeFog){
			Color lerpedColor = Color.Lerp(oldFog.fogColor, fog.fogColor, progress);
			// Fog is forced on even if it was off, in the target mode, blending from the captured values.
			RenderSettings.fog = true;
			RenderSettings.fogMode = fog.fogMode;
			RenderSettings.fogColor = lerpedColor;
			RenderSettings.fogStartDistance = Mathf.Lerp(oldFog.fogNearLinear, fog.fogNearLinear, progress);
			RenderSettings.fogEndDistance = Mathf.Lerp(oldFog.fogFarLinear, fog.fogFarLinear, progress);
			RenderSettings.fogDensity = Mathf.Lerp(oldFog.fogDensityExp, fog.fogDensityExp, progress);
		}
	}
	
	/// <summary>
	/// Serves both as the inspector target and as the snapshot taken at Start; the mode field is
	/// read only from the target.
	/// </summary>
	[System.Serializable]
	public class fogSpecs {
		[Tooltip("The target color of the fog.")]
		public Color fogColor;
		[Tooltip("The target value for the density of exponential fog.")]
		public float fogDensityExp;
		[Tooltip("The target value for linear fog near distance.")]
		public float fogNearLinear;
		[Tooltip("The target value for linear fog far distance.")]
		public float fogFarLinear;
		[Tooltip("The Fog Mode to use upon trigger.")]
		public FogMode fogMode = FogMode.Linear;
	}
}
