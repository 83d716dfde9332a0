/*
 * Animates the main texture's tiling and offset on this object's renderer. Start records the
 * material's starting scale and offset, and can add a random 0 to 1 to each offset axis. Each
 * Update maps the level time to a position in each cycle. It multiplies the recorded scale by the
 * tile curves and adds the offset curves to the recorded offset.
 */
using UnityEngine;

[AddComponentMenu("Adventure Toolkit/Action/Material Warper")]
public class at_MaterialWarper : MonoBehaviour
{
	[Tooltip("The change in X scale value of the tiling for the material over time.")]
	public AnimationCurve warpTileX;
	[Tooltip("The change in Y scale value of the tiling for the material over time.")]
	public AnimationCurve warpTileY;
	[Tooltip("The time in seconds is takes to loop through the values for warp tile scale.")]
	public float warpTilingCycle;

	[Tooltip("The change in X position value of the material, as an offset of the source texture, over time.")]
	public AnimationCurve warpOffsetX;
	[Tooltip("The change in Y position value of the material, as an offset of the source texture, over time.")]
	public AnimationCurve warpOffsetY;
	[Tooltip("The time in seconds it takes to loop through the values for warp offset position.")]
	public float warpOffsetCycle;

	[Tooltip("If true, the tile and offset values will be randomized at scene start. If false, they will start at their beginning curve value.")]
	public bool randStartOffset = false;

	/// <summary>
	/// Scale captured in Start; the tile curves act as multipliers on it.
	/// </summary>
	private Vector2 baseTile = new Vector2();
	/// <summary>
	/// Offset captured in Start, after any random shift, and used as the base for the offset
	/// curves.
	/// </summary>
	private Vector2 baseOffset = new Vector2();
	private bool logging;
	private Renderer thisRenderer;

	// ---------------------

	void Awake()
	{
		logging = Debug.isDebugBuild;
	}

	// Use this for initialization
	void Start ()
	{
		if (gameObject.GetComponent<Renderer>() == null)
		{
			if (logging)
				Debug.LogError("--- MaterialWarper [Start] : " + gameObject.name + " has no Renderer component. Aborting.");

			enabled = false;
		}
		else
		{
			thisRenderer = gameObject.GetComponent<Renderer>();
			baseTile = thisRenderer.material.GetTextureScale("_MainTex");
			baseOffset = thisRenderer.material.GetTextureOffset("_MainTex");

			if(randStartOffset)
			{
				// Random.Range with floats can return a value from 0 to 1 inclusive, shifting each
				// axis independently.
				baseOffset.x += Random.Range(0f, 1f);
				baseOffset.y += Random.Range(0f, 1f);
				thisRenderer.material.SetTextureOffset("_MainTex", baseOffset);
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		float workingTime = Time.timeSinceLevelLoad;
		// Normalised position within the cycle, 0 up to 1, e.g. time 7 with a cycle of 5 gives
		// 0.4. A cycle of zero holds the curve at its start.
		float tileCurveLoop = warpTilingCycle > 0 ? (workingTime % warpTilingCycle) / warpTilingCycle : 0f;
		// Same mapping for the offset cycle, which runs independently of the tiling cycle.
		float offsetCurveLoop = warpOffsetCycle > 0 ? (workingTime % warpOffsetCycle) / warpOffsetCycle : 0f;
		Vector2 newTile = baseTile;
		Vector2 newOffset = baseOffset;

		// Multiplied, so a base of 2 with a curve value of 0.5 gives 1.
		newTile.x *= warpTileX.Evaluate(tileCurveLoop);
		newTile.y *= warpTileY.Evaluate(tileCurveLoop);
		// Added, so a curve value of 0 leaves the base offset unchanged.
		newOffset.x += warpOffsetX.Evaluate(offsetCurveLoop);
		newOffset.y += warpOffsetY.Evaluate(offsetCurveLoop);

		thisRenderer.material.SetTextureScale("_MainTex", newTile);
		thisRenderer.material.SetTextureOffset("_MainTex", newOffset);
	}
}
