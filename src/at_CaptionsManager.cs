/*
 * Plays a series of timed captions as a label near the bottom of the screen, with a drop shadow. A
 * series comes from LoadCaptionSeries or the inspector array. Update steps through it on a clock
 * measured from birthTime, showing each caption for its duration and then a blank gap of
 * captionsPadding, and it stores the text to show in captionString. OnGUI reads captionString on
 * each GUI pass and scales font and margins from a 1024-pixel reference width. It then calls
 * LineBreaksByCalcSize, which inserts newlines and leaves their count in numBreaks so the label
 * can be raised one line height per break.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[AddComponentMenu("Adventure Toolkit/Cinematic/Captions Manager")]
public class at_CaptionsManager : MonoBehaviour
{
	// ------------------------------------------------------------------------
	// CAPTION CLASS
	// ------------------------------------------------------------------------
	
	[System.Serializable]
	public class Caption
	{
		[Tooltip ("Optional name of the speaker, to be formatted as 'Speaker: Text'.")]
		public string captionSpeaker;
		
		[Tooltip ("The caption text to display.")]
		public string captionText;
		
		/// <summary>
		/// Read by Update when its caption becomes current; at_CaptionsTrigger can overwrite it
		/// with an estimate from the text length.
		/// </summary>
		[Tooltip ("The duration of this caption in seconds.")]
		public float captionDuration;
	}
	
	
	// ------------------------------------------------------------------------
	// VARIABLES
	// ------------------------------------------------------------------------
	
	[Tooltip ("A list of screen captions to display in sequence.")]
	public Caption [] captions;
	
	/// <summary>
	/// Start clamps a negative value to zero. The gap is blank: no text is drawn between one
	/// caption's end and the next caption's start.
	/// </summary>
	[Tooltip ("Time in seconds between display of each caption.")]
	public float captionsPadding = 0.25f;
	
	/// <summary>
	/// Only OnGUI reads this flag, by returning early.
	/// </summary>
	[Tooltip ("If true, will hide captions. Note that captions are not paused if muted.")]
	public bool captionsMuted;
	
	[Tooltip ("The layer order of the captions. The larger the number, the more behind the layer is configured to display the caption text.")]
	public int captionsDepth = -1;

	/// <summary>
	/// OnGUI scales this by Screen.width / optimizedWidth: at 1920 pixels wide, 30 becomes round(30
	/// × 1.875) = 56.
	/// </summary>
	[Tooltip ("The font size of the captions text as displayed at a screen width of 1024 pixels. The font will scale appropriately. This value will override the font size as defined in its GUI Style.")]
	public int captionsFontSize = 30;
	
	[Tooltip ("The top color of the captions text. This value will override the normal text color as defined in its GUI Style.")]
	public Color captionsTextColor = Color.white;
	
	/// <summary>
	/// Start turns a negative value into 0 and a value of 1 or more into 0.6; OnGUI also clamps it
	/// to the 0–0.6 range on every pass.
	/// </summary>
	[Tooltip ("The amount of padding around the captions text. This is measure in proportions of screen space; typically zero to 0.5. This value will override the padding as defined in its GUI Style.")] 
	public float captionsTextPadding = 0.05f;
	
	[Tooltip ("An optional style for the captions display, to change the font of the captions text, for example.")]
	public GUIStyle captionsStyle;


	// ------------------------------------------------------------------------
	// PRIVATE VARIABLES
	// ------------------------------------------------------------------------
	
	private float birthTime;
	
	/// <summary>
	/// Index of the caption in play; -1 means none has started, which lets Update begin an
	/// inspector-assigned series without a padding gap.
	/// </summary>
	private int currentCaption = -1;
	/// <summary>
	/// Now() value at which the current caption began; LoadCaptionSeries sets it to 0 and Update
	/// sets it to the time of each advance.
	/// </summary>
	private float nextCaptionTime;
	private float nextCaptionDuration;
	
	/// <summary>
	/// Reference screen width for font size, margins and shadow offset.
	/// </summary>
	private float optimizedWidth = 1024f;
	
	/// <summary>
	/// Text that OnGUI draws; null or empty hides the label.
	/// </summary>
	private string captionString;
	
	/// <summary>
	/// Newline count from the last LineBreaksByCalcSize call, read by OnGUI to position the label
	/// vertically.
	/// </summary>
	private int numBreaks;
	
	private bool logging;
	
	/// <summary>
	/// Lets LineBreaksByCalcSize log its truncation warning once; Update turns it back on each time
	/// a new caption starts.
	/// </summary>
	private bool safetyLogging;
	
	/// <summary>
	/// Set at the end of Start; until then HandleSceneLoad leaves the captions alone.
	/// </summary>
	private bool started;


	// ------------------------------------------------------------------------
	// Awake loop. Define logging.
	// ------------------------------------------------------------------------
	
	void Awake ()
	{
		// Warnings are written only in debug builds.
		logging = Debug.isDebugBuild;
		safetyLogging = logging;
	}
	
	
	// ------------------------------------------------------------------------
	// OnEnable loop. Add event listener for scene call even reset text.
	// ------------------------------------------------------------------------
	
	void OnEnable ()
	{
		SceneManager.sceneLoaded += HandleSceneLoad;
	}
	
	
	// ------------------------------------------------------------------------
	// OnDisable loop. Remove event listener for scene call even reset text.
	// ------------------------------------------------------------------------
	
	void OnDisable ()
	{
		SceneManager.sceneLoaded -= HandleSceneLoad;
	}
	
	
	// ------------------------------------------------------------------------
	// Handle Scene Load - a little extra safety empty array and text.
	// ------------------------------------------------------------------------
	
	void HandleSceneLoad (Scene sceneLoaded, LoadSceneMode loadMode)
	{
		// A series loaded in an earlier scene is cleared so that it does not go on playing in the
		// new scene. The load of this manager's own scene comes before its Start and keeps its own.
		if (!started) return;
		captions = null;
		captionString = "";
	}
	
	
	// ------------------------------------------------------------------------
	// Start loop. Check that data is not invalid.
	// ------------------------------------------------------------------------
	
	void Start ()
	{
		// Out-of-range settings are corrected in place instead of rejected, so the manager stays
		// enabled.
		if (captionsPadding < 0f)
		{
			if (logging) Debug.LogWarning ("--- CaptionsManager [Start] : " + gameObject.name + " Captions Padding value is less than zero. Will use a value of zero.");
			captionsPadding = 0;
		}
		
		if (captionsFontSize < 0)
		{
			if (logging) Debug.LogWarning ("--- CaptionsManager [Start] : " + gameObject.name + " Captions Font Size value is less than zero. Will use a value of zero.");
			captionsFontSize = 0;
		}
		
		if (captionsTextPadding < 0f)
		{
			if (logging) Debug.LogWarning ("--- CaptionsManager [Start] : " + gameObject.name + " Captions Text Padding value is less than zero. Will use a value of zero.");
			captionsTextPadding = 0;
		}
		
		// Runs after the negative check, so any value of 1 or more becomes 0.6.
		if (captionsTextPadding >= 1f)
		{
			if (logging) Debug.LogWarning ("--- CaptionsManager [Start] : " + gameObject.name + " Captions Text Padding value is more than or equal to one. Will use a value of 0.6.");
			captionsTextPadding = 0.6f;
		}
		
		// The clock starts here; LoadCaptionSeries restarts it for each series.
		ResetBirthTime ();
		started = true;
	}
	
	
	// ------------------------------------------------------------------------
	// ResetBirthTime method.
	// ------------------------------------------------------------------------
	
	void ResetBirthTime ()
	{
		birthTime = Time.timeSinceLevelLoad;
	}
	
	
	// ------------------------------------------------------------------------
	// Now method. Is called anytime the current time is required.
	// ------------------------------------------------------------------------
	
	float Now ()
	{
		// Time.timeSinceLevelLoad restarts at each scene load, so this difference can go negative;
		// the clock is then restarted and zero is returned instead of a negative time.
		float now = Time.timeSinceLevelLoad - birthTime;
		if (now < 0f)
		{
			ResetBirthTime ();
			now = 0f;
		}
		return now;
	}
	
	
	// ------------------------------------------------------------------------
	// Update loop. If the expected duration of time has not elapsed, do nothing. Otherwise, advance to the next caption text in the series.
	// ------------------------------------------------------------------------
	
	void Update ()
	{
		// No series is playing; each step here that sets captions to null also clears
		// captionString.
		if (captions == null)
		{
			return;
		}

		float now = Now ();
		
		if (now >= nextCaptionTime)
		{
			// && binds tighter than ||. Advance once duration plus padding has passed; while
			// currentCaption is -1 (inspector series, duration 0 at time 0) padding is skipped, so
			// caption 0 starts on the first frame after time 0. Example with durations 2 and 3 and
			// padding 0.25: caption 0 shows until 2, the gap lasts until 2.25, and caption 1
			// starts at that frame's time t and shows until t + 3.
			if (currentCaption == -1 && now > nextCaptionTime + nextCaptionDuration || now > nextCaptionTime + nextCaptionDuration + captionsPadding)
			{
				// The last caption, or an empty inspector array still at -1, ends the series here.
				if (currentCaption >= captions.Length -1)
				{
					captions = null;
					captionString = "";
				}
				else
				{
					currentCaption++;
					// Timing restarts from the real frame time, so a late frame does not shorten
					// the next caption.
					nextCaptionTime = now;
					nextCaptionDuration = captions[currentCaption].captionDuration;
					safetyLogging = logging;
				}
			}
			else
			{
				// Past the duration but still inside the padding: blank gap.
				if (now > nextCaptionTime + nextCaptionDuration)
				{
					captionString = "";
				}
				else if (captions.Length > 0 && currentCaption < captions.Length && currentCaption > -1)
				{
					// An empty or missing speaker skips the "Speaker: " prefix.
					if (!string.IsNullOrEmpty(captions[currentCaption].captionSpeaker))
					{
						captionString = captions[currentCaption].captionSpeaker + ": " + captions[currentCaption].captionText;
					}
					else 
					{
						captionString = captions[currentCaption].captionText;
					}
				}
				else if (currentCaption > -1)
				{
					// Reached for an empty loaded series: currentCaption is 0 but there is no
					// caption, so the series ends at once.
					captions = null;
					captionString = "";
				}
			}
		}
	}
	
	
	// ------------------------------------------------------------------------
	// METHOD : Allow caption mute to be toggled externally
	// ------------------------------------------------------------------------
	
	public void Mute (bool mute)
	{
		// Only hides the label; Update keeps advancing through the series.
		captionsMuted = mute;
	}
	
	
	// ------------------------------------------------------------------------
	// METHOD : Allow calls to set up a new series of captions for display.
	// ------------------------------------------------------------------------
	
	public void LoadCaptionSeries (Caption [] series)
	{
		// A null series is ignored and any series already playing continues.
		if (series == null)
		{
			if (logging) Debug.LogWarning ("--- CaptionsManager [LoadCaptionSeries] : " + gameObject.name + " was called to load an empty caption series. Will ignore.");
			return;
		}
		
		// Replaces any series in play; the array is held by reference, not copied.
		captions = series;
		// Starts directly at caption 0 with time 0, so the first caption shows on the next Update
		// with no padding before it.
		currentCaption = 0;
		birthTime = Time.timeSinceLevelLoad;
		nextCaptionTime = 0f;
		// For an empty array the old duration stays, but Update ends the series on its next pass.
		if (captions.Length > 0) nextCaptionDuration = captions[0].captionDuration;
	}
	
	
	// ------------------------------------------------------------------------
	// METHOD : Process a line break based on CalcSize calculation
	// ------------------------------------------------------------------------
	
	public string LineBreaksByCalcSize (string message)
	{
		// Word-wraps message to the text area. Each space ends a candidate line measured with
		// captionsStyle.CalcSize. When the line up to the current space is too wide, the last
		// space that still fitted becomes a newline and measuring restarts after it. Swapping one
		// character for one keeps s the same length as message, so message.Length still bounds the
		// indexes into s.
		string s = message;
		
		bool stop = false;
		
		int textAreaWidth = Screen.width;
		// Subtracts a margin on each side of round(Screen.width / 1024 × padding × Screen.width):
		// at 1024 wide with padding 0.05 that is 51, leaving 1024 − 102 = 922 pixels.
		textAreaWidth -= Mathf.RoundToInt (Screen.width / optimizedWidth * (captionsTextPadding * Screen.width)) * 2;
		
		int index = 0;
		// Index of the last space whose line still fitted; the newline goes there when a later
		// word overflows.
		int lastPossibleBreak = 0;
		int lineBreakCount = 0;
		int lineStringIndexStart = 0;
		int lineWidth = 0;
		GUIContent checkLine = new GUIContent ();
		
		int loopSafety = 0;
		while (!stop)
		{
			if (index < message.Length && s[index] == ' ')
			{
				// Measures from the line start through this space, inclusive.
				checkLine.text = s.Substring (lineStringIndexStart, ((index - lineStringIndexStart) + 1));
				lineWidth = Mathf.RoundToInt (captionsStyle.CalcSize (checkLine).x);
				if (lineWidth > textAreaWidth)
				{
					// That space becomes a newline; the next line starts just after it and
					// scanning resumes there.
					s = s.Remove (lastPossibleBreak, 1);
					s = s.Insert (lastPossibleBreak, "\n");
					lineStringIndexStart = lastPossibleBreak + 1;
					index = lineStringIndexStart;
					// A break on the final character ends the scan without being counted.
					if (index >= s.Length) stop = true;
					else
					{
						lineBreakCount++;
						numBreaks = lineBreakCount;
					}
				}
				else
				{
					lastPossibleBreak = index;
					index++;
				}
			}
			else if (index == message.Length)
			{
				// At the end of the text the remaining tail is measured; if it overflows, one more
				// break is made at the last fitting space and the scan stops without measuring
				// again.
				checkLine.text = s.Substring (lineStringIndexStart, (index - lineStringIndexStart));
				lineWidth = Mathf.RoundToInt (captionsStyle.CalcSize (checkLine).x);
				if (lineWidth > textAreaWidth)
				{
					s = s.Remove (lastPossibleBreak, 1);
					s = s.Insert (lastPossibleBreak, "\n");
					lineStringIndexStart = lastPossibleBreak + 1;
					index = lineStringIndexStart;
					lineBreakCount++;
					numBreaks = lineBreakCount;
				}
				stop = true;
			}
			else
			{
				index++;
				if (index > s.Length) stop = true;
			}
			loopSafety++;
			// Caps the scan at 500 steps or the caption length, whichever is larger. When the cap
			// is hit, captionString is cut to the current line segment, so later passes wrap
			// shorter text, and the warning is logged once per caption.
			if (loopSafety > Mathf.Max (500, captionString.Length - 1))
			{
				if (safetyLogging) Debug.LogWarning ("--- CaptionsManager [LineBreaksByCalcSize] : " + gameObject.name + " font size and padding too large. Captions will not display properly. Will truncate caption text.");
				safetyLogging = false;
				captionString = s.Substring (lineStringIndexStart, (index - lineStringIndexStart));
				stop = true;
			}
		}
		
		// OnGUI reads this count right after the call to raise the label.
		numBreaks = lineBreakCount;
			
		return s;
	}
	
	
	// ------------------------------------------------------------------------
	// OnGUI loop. If captions text is valid and captions are not muted, display captions text using the current style.
	// ------------------------------------------------------------------------
	
	void OnGUI ()
	{
		// Nothing is drawn when no caption is current, during padding gaps, or while muted.
		if ((captionString == null || captionString == "") || captionsMuted) return;
			
		GUI.depth = captionsDepth;
		
		// Padding and colour are set on captionsStyle itself, so the changes persist on it.
		captionsStyle.padding = new RectOffset ();

		// Scale relative to 1024 pixels wide: 1.875 at 1920, 0.5 at 512.
		float scaler = Screen.width / optimizedWidth;
		
		captionsFontSize = Mathf.Max (captionsFontSize, 0);
		captionsStyle.fontSize = Mathf.RoundToInt (captionsFontSize * scaler);
		
		captionsTextPadding = Mathf.Clamp (captionsTextPadding, 0f, 0.6f);
		float paddingOffset = captionsTextPadding * Screen.width * scaler * 2;
		
		string lineBrokenText = LineBreaksByCalcSize (captionString);
		
		// Raises the label one line height per inserted newline so the bottom line keeps its place
		// above the screen edge: with two breaks and a 20-pixel line height the offset is (1 + 2)
		// × 20 = 60.
		float overrideLineHeight = (1 + numBreaks) * captionsStyle.lineHeight;
		
		Vector2 captionDimensions = new Vector2 ();
		// Left and bottom margin; it equals the per-side margin that LineBreaksByCalcSize
		// subtracted, so wrapped lines fit the label width.
		captionDimensions.x = Mathf.RoundToInt (paddingOffset / 2);
		captionDimensions.y = captionDimensions.x;
		
		Vector2 offset = new Vector2 ();
		// Shadow offset: 1 and 2 pixels at 1024 wide, 2 and 4 at 1920 because round(1.875) = 2.
		offset.x = Mathf.RoundToInt (scaler);
		offset.y = Mathf.RoundToInt (scaler) * 2;
		
		// The black copy is drawn first at the base position, so the coloured copy, drawn up and
		// to the left, lands on top and the black shows as a shadow.
		captionsStyle.normal.textColor = Color.black;
		GUI.Label (new Rect (captionDimensions.x, Screen.height - captionDimensions.y - overrideLineHeight, (Screen.width - ((captionDimensions.x - offset.x) * 2)), captionDimensions.y), lineBrokenText, captionsStyle);

		captionsStyle.normal.textColor = captionsTextColor;
		GUI.Label (new Rect (captionDimensions.x - offset.x, Screen.height - captionDimensions.y - overrideLineHeight - offset.y, (Screen.width - ((captionDimensions.x - offset.x) * 2)), captionDimensions.y), lineBrokenText, captionsStyle);
	}
}
