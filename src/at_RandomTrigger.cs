using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Picks one target per activation, then switches itself off at the next Update, either the object
/// or just the component.
/// </summary>
[AddComponentMenu ("Adventure Toolkit/Event/Random Trigger")]
public class at_RandomTrigger : MonoBehaviour
{
	///
	/// PUBLIC
	/// 

	[Tooltip ("How selections are made with respect to repetition and whether all options should be exhausted before repeating any.")]
	public RandMode selectionMode = RandMode.RandomExhaustive;

	/// <summary>
	/// Null slots stay selectable; picking one activates nothing, which gives a chance of no
	/// result.
	/// </summary>
	[Tooltip ("A list of objects to select for activation at random.")]
	public GameObject[] targetArray;

	[Tooltip ("If true, will deactivate all objects in the Target Array that are not selected.")]
	public bool deactivateUnselected;
	
	[Tooltip ("Optional object to activate upon exhausting all selections in the Target Array, if the Selection Mode is Random Exhaustive.")]
	public GameObject triggerOnComplete;
	
	[Tooltip ("If true, will deactivate this game object upon trigger and re-select randomly upon re-activation. If false, will disable this component instead.")]
	public bool resetOnTrigger;

	///
	/// PRIVATE AND LOCAL
	/// 

	private List<int> tempArray = new List<int> ();
	/// <summary>
	/// In exhaustive mode this queue of indices persists across activations and is refilled only
	/// when empty.
	/// </summary>
	private List<int> sortArray = new List<int> ();

	/// <summary>
	/// -1 means nothing picked yet, and no index matches it, so the first draw is unrestricted.
	/// </summary>
	private int lastPick = -1;

	/// <summary>
	/// The shutdown is deferred to Update so that a pick made inside OnEnable does not immediately
	/// deactivate the object it is still enabling.
	/// </summary>
	private bool reset;

	private bool logging;

	///
	/// MONOBEHAVIOUR METHODS
	/// 

	// Cache the logging state for performance.
	private void Awake ()
			{
			// Every warning and error in this component is gated on this flag.
			logging = Debug.isDebugBuild;
			}

	// OnEnable is called when the object becomes enabled and active.
	private void OnEnable ()
			{
			// if we are a re-activation allowed by this tool
			if (lastPick > -1 && resetOnTrigger)
					{
					// The first pick happens in Start; reactivations pick here because Start runs
					// only once.
					DoTrigger ();
					}
			}

	/// <summary>
	/// Only the first activation is validated; reactivations go through OnEnable straight to
	/// DoTrigger.
	/// </summary>
	private void Start ()
			{
			// if the target array has a length less than two
			if (targetArray.Length < 2)
					{
					// inform the user
					if (logging)
							{
							// Fewer than two entries is rejected because no-repeat mode could
							// never leave the previous pick.
							Debug.LogError ("--- RandomTrigger [Start] : " + gameObject.name + " has a Target Array length of less than two. Aborting.");
							}

					// bail
					enabled = false;

					// get out here
					return;
					}

			// locally store the number of techncially valid array entries
			int tally = 0;

			// iterate through and validate the target objects
			for (int index = 0; index < targetArray.Length; index ++)
					{
					// if this target object is missing
					if (targetArray [index] == null)
							{
							// inform the user
							if (logging)
									{
									// A null entry is kept as a valid selection that activates
									// nothing.
									Debug.LogWarning ("--- RandomTrigger [Start] : " + gameObject.name + " Target Array at index " + index + " is missing. Will use as a null selection.");
									}
							}
					// otherwise the target object is present
					else
							{
							// count it up
							tally ++;
							}
					}

			// if there are no valid targets consider this script pointless
			if (tally == 0)
					{
					// inform the user
					if (logging)
							{
							// Some entries must be non-null, otherwise every pick would be a
							// no-op.
							Debug.LogError ("--- RandomTrigger [Start] : " + gameObject.name + " has no valid objects in Target Array. Aborting.");
							}
					
					// bail
					enabled = false;
					}
			// otherwise
			else
					{
					// Start picks directly because OnEnable, which ran before it, skips the pick
					// while lastPick is -1.
					DoTrigger ();
					}
			}

	// Update is called each frame
	private void Update ()
			{
			// if the main trigger was done this cycle
			if (reset)
					{
					// no more reset queued up
					reset = false;

					// if reset on trigger is set
					if (resetOnTrigger)
							{
							// deactivate our master object
							gameObject.SetActive (false);
							}
					// otherwise
					else
							{
							// deactivate our logic controlling script
							enabled = false;
							}
					}
			}

	// CUSTOM METHODS

	// Do a single Trigger
	private void DoTrigger ()
			{
			// locally store our selection
			int selection = 0;

			// if the selection mode is not random exhaustive or the sort array is empty
			if (selectionMode != RandMode.RandomExhaustive || sortArray.Count == 0)
					{
					// re-sort
					SortArray ();
					}

			// remove the top entry and store it
			selection = sortArray [0];
			// Removing from the front keeps the remaining exhaustive order for later activations.
			sortArray.RemoveAt (0);
			
			// activate the selected target object
			if (targetArray [selection] != null)
					{
					// When deactivateUnselected is off, earlier picks stay active, so targets
					// accumulate.
					targetArray [selection].SetActive (true);
					}

			// if deactivate unselected is set
			if (deactivateUnselected)
					{
					// iterate through all of our target options
					foreach (GameObject target in targetArray)
							{
							// if this target object is not our selected object but is still present
							if (target != null && target != targetArray [selection])
									{
									// deactivate this one
									target.SetActive (false);
									}
							}
					}

			// if the selection mode is random exhaustive and the sort array is empty and a Trigger On Complete is set
			if (selectionMode == RandMode.RandomExhaustive && sortArray.Count == 0 && triggerOnComplete != null)
					{
					// Fires when the last queued entry is used up; the queue refills on the next
					// activation.
					triggerOnComplete.SetActive (true);
					}

			// store the current selection
			lastPick = selection;

			// queue up the reset
			reset = true;
			}

	// Go through the available array and randomly populate the sorting array
	private void SortArray ()
			{
			// locally store used variables
			int entry = 0;
			// A random index into what is left of the pool, each equally likely.
			int pick = 0;
			// Holds the just-drawn last pick while it is swapped back into the pool.
			int temp;
			// An index into what is left of the pool.
			int swapIndex;

			// if the selection mode is random exhaustive
			if (selectionMode == RandMode.RandomExhaustive)
					{
					// iterate and build the temp array
					for (int value = 0; value < targetArray.Length; value ++)
							{
							// populate this value
							tempArray.Add (value);
							}

					// while the temp array has entries
					while (tempArray.Count > 0)
							{
							// randomly pick an index and store it
							pick = Random.Range (0, tempArray.Count);
							// In exhaustive mode, tempArray is fully drained by this loop, so it
							// starts empty on each refill.
							entry = tempArray [pick];

							// remove this entry from temp
							tempArray.RemoveAt (pick);

							// if the random entry was selected last
							if (sortArray.Count == 0 && entry == lastPick)
									{
									// get another random option to swap
									swapIndex = Random.Range (0, tempArray.Count);

									// store the current pick
									temp = entry;

									// put the last entry in to the draw, but do so in such a way as to add the last chosen to the end
									entry = tempArray [swapIndex];
									// The previous pick is put back into the pool instead of
									// leading the new cycle, so the last item of one cycle never
									// opens the next.
									tempArray [swapIndex] = temp;
									}

							// populate sort with this entry
							sortArray.Add (entry);
							}
					}
			// otherwise if the selection mode is random no repeat
			else if (selectionMode == RandMode.RandomNoRepeat)
					{
					// start with our last result
					entry = lastPick;

					// while the result is equal to the last result
					while (entry == lastPick)
							{
							// pick a random one and store it
							entry = Random.Range (0, targetArray.Length);
							}

					// add our only entry into the sort array
					sortArray.Add (entry);
					}
			// otherwise
			else
					{
					// pick a random one and store it
					entry = Random.Range (0, targetArray.Length);

					// add our only entry into the sort array
					sortArray.Add (entry);
					}
			}

	// An enumerated list of the randomizer options this tool supports, effectively:
	// RandomRepeat: A random selection. May select the same target object as the last trigger.
	// RandomNoRepeat: A random selection that will reselect if the same target object was selected last trigger. Using 2 in target object array will simulate a switch/flip/flop.
	// RandomExhaustive: A random selection that will continue until all target options are exhausted, at which time, it can re-evaluate or optionally trigger the On Complete object.
	public enum RandMode
		{
		/// <summary>
		/// The order matters because the inspector stores these values by position.
		/// </summary>
		RandomRepeat,
		/// <summary>
		/// Redraws until the pick differs from the last one; with two targets this alternates
		/// between them.
		/// </summary>
		RandomNoRepeat,
		/// <summary>
		/// Every index is used once per cycle before any repeats.
		/// </summary>
		RandomExhaustive
		}
	}
