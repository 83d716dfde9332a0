/*
 * Replaces chosen slots in renderers' material arrays, either on one object or on every
 * MeshRenderer beneath it. Start checks each swap and disables the component on any failure,
 * logging each problem as it goes. Update performs all swaps once after a valid Start, then
 * deactivates the game object or disables the component. OnEnable clears the triggered flag once
 * validation has passed, so re-enabling performs the swaps again.
 */
using System;
using UnityEngine;

[AddComponentMenu("Adventure Toolkit/Action/Material Trigger")]
public class at_MaterialTrigger : MonoBehaviour
{
	[Serializable]
	public class MaterialSwap
	{
		[Tooltip("Optional name of this material swap. This will overwrite the generic 'Element' default label.")]
		public string swapLabel;
		[Tooltip("The object whose material is to be swapped when this tool is activated.")]
		public GameObject swapObject;
		[Tooltip("If true, will perform this Material Swap on all of the Swap Object children instead.")]
		public bool swapAllChildren;
		[Tooltip("The material to swap to.")]
		public Material swapMaterial;
		[Tooltip("The index to swap within the Materials list found on the renderer of the Swap Object. Like all arrays, the first element has an index of zero.")]
		public int materialSlot;
	}

	[Tooltip("A list of material swaps to perform.")]
	public MaterialSwap[] materialSwaps;
	[Tooltip("If true, will deactivate this game object upon material swap and respect the swap upon re-activation. If false, this component will be disabled instead.")]
	public bool resetOnTrigger = false;

	private Material[] mats;
	/// <summary>
	/// Set just before swapping, so each enable swaps at most once.
	/// </summary>
	private bool triggered;
	/// <summary>
	/// Copy of whether Start left the component enabled; the swap and its re-arming depend on it.
	/// </summary>
	private bool validSwap;
	private bool logging;

	// --------------------

	void Awake()
	{
		logging = Debug.isDebugBuild;
	}

	void OnEnable()
	{
		// Before Start has run this is false, and triggered keeps its default of false.
		if(validSwap)
			triggered = false;
	}

	void Start()
	{
		Renderer r = null;

		if (materialSwaps.Length == 0)
		{
			if (logging)
				Debug.LogError("--- MaterialTrigger [Start] : " + gameObject.name + " has no Material Swaps to make. Aborting.");

			enabled = false;
		}
		else
		{
			// The loop keeps going after a failure, so every faulty swap is logged before the
			// final result is taken.
			foreach(MaterialSwap swap in materialSwaps)
			{
				if (swap.swapObject == null)
				{
					if (logging)
						Debug.LogError("--- MaterialTrigger [Start] : " + gameObject.name + " Material Swap " + swap.swapLabel + " Swap Object is missing. Aborting.");

					enabled = false;
				}
				else
				{
					if (!swap.swapAllChildren)
					{
						r = swap.swapObject.GetComponent<Renderer>();

						if (r == null)
						{
							if (logging)
								Debug.LogError("--- MaterialTrigger [Start] : " + gameObject.name + " Material Swap " + swap.swapLabel + " Swap Object has no Renderer component. Aborting.");

							enabled = false;
						}
						else
						{
							// The slot must index the renderer's own materials array.
							if (swap.materialSlot < 0 || swap.materialSlot >= r.materials.Length)
							{
								if (logging)
									Debug.LogError("--- MaterialTrigger [Start] : " + gameObject.name + " Material Swap " + swap.swapLabel + " Material Slot is out of range for materials assigned to Swap Object "+swap.swapObject.name+". Aborting.");

								enabled = false;
							}
						}
					}
					else
					{
						if (swap.swapObject.transform.childCount < 1)
						{
							if (logging)
								Debug.LogError("--- MaterialTrigger [Start] : " + gameObject.name + " Material Swap " + swap.swapLabel + 
								" is set to Swap All Children, but Swap Object " + swap.swapObject.name + " has no child objects. Aborting.");
							
							enabled = false;
						}
						else
						{
							if (swap.swapObject.GetComponentsInChildren<MeshRenderer>() == null)
							{
								if (logging)
									Debug.LogError("--- MaterialTrigger [Start] : " + gameObject.name + " Material Swap " + swap.swapLabel + " child objects are missing Mesh Renderer components. Aborting.");
								
								enabled = false;
							}
							else
							{
								// Counts the renderers where the slot is in range; the others are
								// skipped during the swap.
								int materialCheck = 0;

								// GetComponentsInChildren also returns a MeshRenderer on the swap
								// object itself.
								foreach(MeshRenderer renderer in swap.swapObject.GetComponentsInChildren<MeshRenderer>())
								{
									if (swap.materialSlot < 0 || swap.materialSlot >= renderer.materials.Length)
									{
										if (logging)
											Debug.LogWarning("--- MaterialTrigger [Start] : " + gameObject.name + " Material Swap " + swap.swapLabel + " Material Slot is out of range for materials assigned to child object "+renderer.gameObject.name+". Will ignore.");
									} else
										materialCheck++;
								}

								if(materialCheck == 0)
								{
									if (logging)
										Debug.LogError("--- MaterialTrigger [Start] : " + gameObject.name + " Material Swap " + swap.swapLabel + " Material Slot is out of range for all child objects. Aborting.");
									
									enabled = false;
								}
							}
						}
					}
				}

				// Checked for every swap, whatever the result of the object checks above.
				if (swap.swapMaterial == null)
				{
					if (logging)
						Debug.LogError("--- MaterialTrigger [Start] : " + gameObject.name + " Material Swap " + swap.swapLabel + " Swap Material is missing. Aborting.");

					enabled = false;
				}
			}
		}

		// Any failure above set enabled to false, so this is true only when every swap passed.
		validSwap = enabled;
	}

	void Update()
	{
		// If we're valid and haven't swapped yet, swap the material defined when this tool is activated.
		if (validSwap && !triggered)
		{
			triggered = true;
			SwapMaterial();

			// Deactivating lets a later re-activation run OnEnable and swap again.
			if (resetOnTrigger)
				gameObject.SetActive(false);
			else
				enabled = false;
		}
	}

	/// <summary>
	/// For each swap, reads the materials array, replaces one slot and assigns the array back
	/// through r.materials so the renderer receives the change.
	/// </summary>
	private void SwapMaterial()
	{
		Renderer r = null;

		foreach(MaterialSwap swap in materialSwaps)
		{
			if (swap.swapAllChildren)
			{
				foreach(MeshRenderer renderer in swap.swapObject.GetComponentsInChildren<MeshRenderer>())
				{
					r = renderer.gameObject.GetComponent<Renderer>();
					mats = r.materials;
					// Skips renderers whose slot is out of range, matching the warnings in Start.
					if (swap.materialSlot < 0 || swap.materialSlot >= mats.Length)
						continue;
					mats[swap.materialSlot] = swap.swapMaterial;
					r.materials = mats;
				}
			}
			else
			{
				r = swap.swapObject.GetComponent<Renderer>();
				mats = r.materials;
				// Relies on Start having confirmed this slot is in range.
				mats[swap.materialSlot] = swap.swapMaterial;
				r.materials = mats;
			}
		}
	}
}
