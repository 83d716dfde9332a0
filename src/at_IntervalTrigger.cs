using UnityEngine;

/// <summary>
/// Only ever switches the target on; nothing here switches it off, so repeated ticks have visible
/// effect only if something else deactivates it in between.
/// </summary>
[AddComponentMenu ("Adventure Toolkit/Event/Interval Trigger")]
public class at_IntervalTrigger : MonoBehaviour
{

	///
	/// PUBLIC
	/// 

	[Tooltip ("The time Interval Mode of this trigger. Regular is a static interval with no variance, Range is a randomly selected interval, and Gaussian is a random interval that is skewed to make extreme variance less likely.")]
	public IntervalMode intervalMode;

	[Tooltip ("The base time in seconds for the interval.")]
	public float interval;
	
	[Tooltip ("The amount in seconds that the interval can vary, if the Interval Mode is not Regular.")]
	public float intervalVariance;
	
	[Tooltip ("The object to activate upon reaching each interval.")]
	public GameObject activateOnTrigger;

	/// 
	/// PRIVATE AND LOCAL
	/// 

	private bool logging;

	/// <summary>
	/// Timing is measured from when this component awoke, not from level load, so components
	/// created later start their own count.
	/// </summary>
	private float birthTime;
	/// <summary>
	/// Holds an absolute deadline on the birthTime-relative clock, not a duration.
	/// </summary>
	private float nextTriggerTime;

	///
	/// MONOBEHAVIOUR METHODS
	/// 

	// Cache the logging state for performance.
	private void Awake ()
			{
			logging = Debug.isDebugBuild;

			// set birth time
			birthTime = Time.timeSinceLevelLoad;
			}

	private void Start ()
			{
			// if the base Interval value is below zero
			if (interval < 0f)
					{
					// inform the user
					if (logging)
							{
							// Negative intervals are clamped rather than rejected, so the
							// component keeps running.
							Debug.LogWarning ("--- Interval Trigger [Start] : " + gameObject.name + " Interval set to less than zero. Will set to zero.");
							}

					// filter to zero
					interval = 0f;
					}

			// if the Interval is set to zero
			if (interval == 0f)
					{
					// inform the user
					if (logging)
							{
							// At zero the deadline equals the current time, so Update fires on
							// every frame.
							Debug.LogWarning ("--- Interval Trigger [Start] : " + gameObject.name + " Interval set to zero. Will trigger every frame.");
							}
					}

			// if the Interval Variance value is negative
			if (intervalVariance < 0f)
					{
					// inform the user
					if (logging)
							{
							Debug.LogWarning ("--- Interval Trigger [Start] : " + gameObject.name + " Interval Variance is less than zero. Will set to zero.");
							}

					// filter to zero
					intervalVariance = 0f;
					}

			// if the Interval Variance value is greater than zero
			if (intervalVariance > 0f)
					{
					// if the Interval Mode is set to regular
					if (intervalMode == IntervalMode.Regular)
							{
							// inform the user
							if (logging)
									{
									Debug.LogWarning ("--- Interval Trigger [Start] : " + gameObject.name + " Interval Variance set, but Interval Mode set to Regular. Will irnore.");
									}
							}
					}
			// if the Interval Variance value is zero
			else
					{
					// if the Interval Mode is set to NOT regular
					if (intervalMode != IntervalMode.Regular)
							{
							// inform the user
							if (logging)
									{
									// Range and Gaussian need a positive variance, so a zero
									// variance turns the component off instead of falling back to
									// Regular.
									Debug.LogError ("--- Interval Trigger [Start] : " + gameObject.name + " Interval Mode not Regular, but Interval Variance set at zero. Aborting.");
									}
								
							// bail
							enabled = false;
							}
					}

			// if the activate on Trigger value is missing
			if (activateOnTrigger == null)
					{
					// inform the user
					if (logging)
							{
							Debug.LogError ("--- Interval Trigger [Start] : " + gameObject.name + " Activate On Trigger is missing. Aborting.");
							}

					// bail
					enabled = false;
					}

			// if this tool is still active, establish the first interval
			if (enabled)
					{
					// Skipped when disabled; nextTriggerTime then stays zero, and re-enabling the
					// component would fire on the first Update.
					SetInterval ();
					}
			}

	// Update is called every frame
	private void Update ()
			{
			// get the current time since level was loaded
			float timer = Time.timeSinceLevelLoad - birthTime;

			// if the current time is greater or equal to the interval
			if (timer >= nextTriggerTime)
					{
					// do a trigger
					DoTrigger ();

					// set the next interval
					SetInterval ();
					}
			}

	// CUSTOM METHODS

	// Recalculate the next interval
	private void SetInterval ()
			{
			// get the current time since level was loaded
			float timer = Time.timeSinceLevelLoad - birthTime;
			
			// locally store a few variables
			float offset;
			// Range draws offset in [0,1] and maps it to [-variance/2, +variance/2]; with interval
			// 10 and variance 4 the next tick lands 8 to 12 seconds later.
			float random;
			// Weight from 0 to 1 that is near 1 when random is near plus or minus 1 and near 0
			// when random is near 0; e.g. random 0.5 gives 0.5.
			float distribution;
			// Bounded by half the variance; random 0.5 with variance 4 gives 0.5 * 0.5 * 2 = 0.5
			// seconds.
			float effectiveVariance;

			// if the Interval Mode is set to regular
			if (intervalMode == IntervalMode.Regular)
					{
					// set the interval
					nextTriggerTime = timer + interval;
					}
			// otherwise if the Interval Mode is set to range
			else if (intervalMode == IntervalMode.Range)
					{
					// get the random offset
					offset = Random.Range (0f, 1f);

					// set the interval with offset
					nextTriggerTime = timer + interval + ((offset * intervalVariance) - (intervalVariance / 2));
					}
			// otherwise the Interval Mode is set to gaussian (or NOT regular or NOT range)
			else
					{
					// get our random value
					random = Random.Range (-1f, 1f);

					// get our cosine distribution
					distribution = (Mathf.Cos ((random - 1) * Mathf.PI) / 2) + .5f;

					// get our interval with the variance
					effectiveVariance = random * distribution * (intervalVariance / 2);

					// get the next interval
					nextTriggerTime = timer + interval + effectiveVariance;
					}
			}

	// Do a single interval tick
	private void DoTrigger ()
			{
			// activate the trigger object
			if (activateOnTrigger != null)
					{
					activateOnTrigger.SetActive (true);
					}
			}

	// This enum is used to list the interval modes this tool supports, effectively:
	// Regular: a static interval with no variance
	// Range: a randomly selected interval within the variance
	// Gaussian: a random interval skewed to make extreme variance less likely
	public enum IntervalMode
		{
		/// <summary>
		/// The order matters because the inspector stores these values by position.
		/// </summary>
		Regular,
		Range,
		Gaussian
		}
	}
