/*
 * Types a rich-text message into an on-screen IMGUI box one character at a time. Start validates
 * the inspector values, turns <br> into line breaks and, unless typing is instant, strips the
 * markup tags while recording each tag's position and extent in htmls. Update waits out the
 * display delay, then advances currentLetter on a randomised timer and rebuilds currentTextDisplay
 * from the stripped prefix with the recorded tags put back. OnGUI draws that string in a box sized
 * from screen proportions.
 */
using UnityEngine;

[AddComponentMenu("Adventure Toolkit/Interaction/Type Box")]
public class at_TypeBox : MonoBehaviour
{
    [Tooltip("The text to display. Rich Text markup will apply. (<br> for new line, <b>...</b> to bold, etc.)")]
    public string textToDisplay;
    [Tooltip("The length in seconds from the time this tool is activated until the typing begins.")]
    public float displayDelay = 0.5f;
    [Tooltip("If true, will allow the user to skip the text typing with any input from mouse or keyboard. First, with accelerated typing, then with instant display.")]
    public bool allowSkip;
    [Tooltip("The time in seconds between typing letters of the text.")]
    public float letterTypeInterval = 0.1f;
    [Tooltip("The amount of time in seconds that Letter Type Interval can vary.")]
    public float typeIntervalVariance = 0.075f;
    [Tooltip("The display rectangle the text box will appear. This is measured in proportions of screen space; typically zero to one.")]
    public Rect textBox = new Rect(0.3f, 0.2f, 0.4f, 0.4f);
    [Tooltip("If true, the Text Box will inherit this object's transform values, including position x and y, z for depth, and scale x and y for width and height.")]
    public bool inheritTransforms;
    [Tooltip("An optional background texture to use. If none is specified, the default GUI box texture will be used.")]
    public Texture2D background;
    [Tooltip("An optional text font to display. If none is specified, the default Arial font will be used.")]
    public Font textFont;
    [Tooltip("An optional audio clip to play when each letter is typed. (Will omit spaces)")]
    public AudioClip letterTypeSFX;
    [Tooltip("An optional game object to activate when the text typing is complete.")]
    public GameObject activateOnComplete;
    [Tooltip("The font size of the text as displayed at a screen width of 1024 pixels. The font will scale appropriately.")]
    public int fontSize = 20;
    [Tooltip("The default text color. Note that this can be altered within the text using Rich Text markup.")]
    public Color textColor = Color.white;
    [Tooltip("The amount of padding around the text. This is measure in proportions of screen space; typically zero to 0.5.")]
    public float textPadding = 0.025f;
    /// <summary>
    /// Number of characters of cleanTextToDisplay currently shown; maxLetter is the full length of
    /// that string.
    /// </summary>
    private int currentLetter;
    private int maxLetter;
    private string currentTextDisplay;
    private float delayTimer;
    private float letterTimer;
    /// <summary>
    /// Typing speed mode: 0 is normal, 1 types one letter per frame, and 2 shows the whole text at
    /// once.
    /// </summary>
    private int skipValue;
    private AudioSource audioSource;
    private bool done;
    /// <summary>
    /// Recorded tags in text order; after InitializeTextToDisplay, each start is an index into the
    /// stripped text, and only valid entries remain.
    /// </summary>
    private Html[] htmls;
    private int currentHtml;
    private string cleanTextToDisplay;
    private bool logging;

    /// <summary>
    /// One opening tag: code is the tag text including its angle brackets, end is the matching
    /// closing tag, and length is the number of raw-text characters it encloses.
    /// </summary>
    private struct Html
    {
        public string code;
        public string end;
        public int start;
        public int length;
        public bool valid;
    }

    void Awake()
    {
        logging = Debug.isDebugBuild;
    }

    void Start()
    {
        // Disabling here stops Update and OnGUI, but the rest of Start still runs.
        if (textToDisplay == "")
        {
            if (logging)
                Debug.LogError("Type Box [Start] : " +
                               gameObject.name + " Text To Display is empty. Aborting.");
            enabled = false;
        }

        if (letterTypeInterval < 0)
        {
            if (logging)
                Debug.LogWarning("Type Box [Start] : " +
                                 gameObject.name + " Letter Type Interval is less than zero. Will set to zero.");
            letterTypeInterval = 0;
        }

        if (typeIntervalVariance < 0)
        {
            if (logging)
                Debug.LogWarning("Type Box [Start] : " +
                                 gameObject.name + " Type Interval Variance is less than zero. Will set to zero.");
            typeIntervalVariance = 0;
        }

        if (textBox.height == 0 || textBox.width == 0)
        {
            if (logging)
                Debug.LogError("Type Box [Start] : " +
                               gameObject.name + " Text Box height and/or width is zero. Aborting.");
            enabled = false;
        }

        if (fontSize < 1)
        {
            if (logging)
                Debug.LogWarning("Type Box [Start] : " +
                                 gameObject.name + " Text Padding is less than one. Will set to 20 for readability.");
            fontSize = 20;
        }

        if (textPadding < 0)
        {
            if (logging)
                Debug.LogWarning("Type Box [Start] : " +
                                 gameObject.name + " Text Padding is less than zero. Will set to zero.");
            textPadding = 0;
        }

        if (textPadding > textBox.width / 2)
        {
            if (logging)
                Debug.LogWarning("Type Box [Start] : " +
                                 gameObject.name +
                                 " Text Padding is more than half the width of Text Box, which " +
                                 "means the text will not display. Will will reset to default value of 0.025.");
            textPadding = 0.025f;
        }

        // Line breaks are swapped in before tag parsing; otherwise <br> would be read as an
        // opening tag with no </br> to match and reported as unmatched.
        textToDisplay = textToDisplay.Replace("<br>", "\n");

        // With no interval and no variance, the text keeps its markup, and skipValue 2 makes
        // ResetLetterTimer jump straight to the end.
        if (letterTypeInterval == 0 && typeIntervalVariance == 0)
        {
            cleanTextToDisplay = textToDisplay;
            skipValue = 2;
        }
        else
            cleanTextToDisplay = InitializeTextToDisplay(textToDisplay);

        delayTimer = displayDelay;
        maxLetter = cleanTextToDisplay.Length;
        ResetLetterTimer();

        // The AudioSource is added only when a clip is set, and the play call in Update checks the
        // same clip first.
        if (letterTypeSFX != null)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
            audioSource.clip = letterTypeSFX;
        }
    }

    void Update()
    {
        if (done)
            return;
        // Each key or mouse press moves to the next skip stage, which takes effect at the next
        // ResetLetterTimer call.
        if (allowSkip)
        {
            if (Input.anyKeyDown)
            {
                skipValue++;
                if (skipValue > 2)
                    skipValue = 2;
            }
        }
        // delayTimer stops at its first non-positive value, and OnGUI reads it to decide when the
        // box appears.
        if (delayTimer > 0)
            delayTimer -= Time.deltaTime;
        else
        {
            if (letterTypeInterval < 0)
                letterTypeInterval = 0;
            if (typeIntervalVariance < 0)
                typeIntervalVariance = 0;
            if (letterTimer > 0)
                letterTimer -= Time.deltaTime;
            else
            {
                // Stepping past maxLetter is what ends typing, one timer tick after the last
                // letter shows; done then stops Update.
                currentLetter++;
                if (currentLetter > maxLetter)
                {
                    currentLetter = maxLetter;
                    if (activateOnComplete != null)
                        activateOnComplete.SetActive(true);
                    done = true;
                    skipValue = 0; // skipDone
                }
                currentTextDisplay = cleanTextToDisplay.Substring(0, currentLetter);
                if (htmls != null)
                {
                    // Tags go back from last to first, so an insert never moves the start of a tag
                    // still to come, and an outer tag's raw length already counts the inner tags
                    // inserted before it. Example: with clean text "Hello world" and <b> at start
                    // 6 with length 5, currentLetter 8 gives "Hello <b>wo</b>"; at 11 the end tag
                    // goes at 6+3+5=14, giving "Hello <b>world</b>".
                    currentHtml = htmls.Length - 1;
                    for (int inserted = 0; currentHtml > -1; currentHtml--)
                    {
                        if (currentLetter > htmls[currentHtml].start)
                        {
                            currentTextDisplay = currentTextDisplay.Insert(htmls[currentHtml].start,
                                htmls[currentHtml].code);
                            string end = htmls[currentHtml].end;
                            // While currentLetter plus the characters already inserted stays below
                            // the tag's end, the end tag is appended to close the partial text;
                            // otherwise it goes right after the enclosed characters.
                            if (currentLetter + inserted < htmls[currentHtml].start + htmls[currentHtml].length)
                                currentTextDisplay = currentTextDisplay.Insert(currentTextDisplay.Length, end);
                            else
                                currentTextDisplay = currentTextDisplay.Insert(
                                    htmls[currentHtml].start + htmls[currentHtml].code.Length +
                                    htmls[currentHtml].length, end);
                            inserted += htmls[currentHtml].code.Length + htmls[currentHtml].end.Length;
                        }
                    }
                }
                // The sound plays only during normal typing, not for spaces nor on the frame that
                // finishes the text. currentLetter is at least 1 here, because it was incremented above.
                if (letterTypeSFX != null && skipValue == 0 && !done)
                    if (cleanTextToDisplay.Substring(currentLetter - 1, 1) != " ")
                        audioSource.Play();
                ResetLetterTimer();
            }
        }
    }

    /// <summary>
    /// The delay is letterTypeInterval shifted by up to half the variance either way: with 0.1 and
    /// 0.075 it falls between 0.0625 and 0.1375 seconds. Any skip stage zeroes it, and stage 2 also
    /// shows the full text and sets currentLetter to maxLetter, so the next tick finishes typing.
    /// </summary>
    void ResetLetterTimer()
    {
        letterTimer = letterTypeInterval + (Random.Range(0, typeIntervalVariance) - typeIntervalVariance/2);
        if (skipValue > 0)
        {
            letterTimer = 0;
            if (skipValue == 2)
            {
                currentTextDisplay = textToDisplay;
                currentLetter = maxLetter;
            }
        }
    }

    /// <summary>
    /// Records each opening tag, converts the starts to stripped-text indices and removes the valid
    /// tags. Example: "Hello &lt;b&gt;world&lt;/b&gt;" gives code "&lt;b&gt;", end "&lt;/b&gt;",
    /// start 6 and length 5, and returns "Hello world". When no tag is found, htmls stays null and
    /// the text comes back unchanged.
    /// </summary>
    string InitializeTextToDisplay(string text)
    {
        string result = text;

        int htmlIndex = 0;
        int position = 0;
        while (position < result.Length)
        {
            // A '<' not followed by '/' starts a tag; closing tags are found from their opening
            // tag.
            if (result.Substring(position, 1) == "<" && position < result.Length - 1)
                if (result.Substring(position + 1, 1) != "/")
                {
                    if (htmls != null)
                    {
                        Html[] previous = htmls;
                        htmls = new Html[htmls.Length + 1];
                        for (int k = 0; k < previous.Length; k++)
                            htmls[k] = previous[k];
                        htmlIndex = htmlIndex + 1;
                    }
                    else
                        htmls = new Html[1];
                    htmls[htmlIndex].start = position;
                    // The code grows one character at a time up to '>'. If the text ends first,
                    // the entry stays invalid and gets no end tag.
                    while (position < result.Length && result.Substring(position, 1) != ">")
                    {
                        position++;
                        if (position < result.Length)
                            htmls[htmlIndex].code = result.Substring(htmls[htmlIndex].start, position - (htmls[htmlIndex].start - 1));
                    }
                    if (position < result.Length)
                    {
                        htmls[htmlIndex].valid = true;
                        // The closing tag is the code with '/' after '<' and any '=value' part
                        // cut, so "<color=red>" gives "</color>".
                        string htmlEnd = htmls[htmlIndex].code.Insert(1, "/");
                        if (htmlEnd.Contains("="))
                            htmlEnd = htmlEnd.Remove(htmlEnd.IndexOf("="), (htmlEnd.Length - htmlEnd.IndexOf("=") - 1));
                        // length counts the characters between '>' and the first matching closing
                        // tag; with no closing tag, IndexOf returns -1 and length goes negative.
                        htmls[htmlIndex].length = result.IndexOf(htmlEnd, position) - position - 1;
                        string htmlCheck = htmls[htmlIndex].code;
                        // For tags with a value, htmlCheck is the code up to and including '=', so
                        // "<color=red>" looks for "<color=".
                        if (htmls[htmlIndex].code.Contains("="))
                            htmlCheck = htmls[htmlIndex].code.Remove((htmls[htmlIndex].code.IndexOf("=") + 1),
                                (htmls[htmlIndex].code.Length - htmls[htmlIndex].code.IndexOf("=") - 1));
                        string htmlTest = htmls[htmlIndex].length < 0 ? "" : result.Substring(htmls[htmlIndex].start + htmls[htmlIndex].code.Length, htmls[htmlIndex].length);
                        int passes = 0;
                        int extension = 0;
                        // While the enclosed text holds another opening of the same tag, the range
                        // is pushed out to the next closing tag, at most 99 times. For
                        // "<b>a<b>c</b>d</b>", length goes from 5 to 10, covering "a<b>c</b>d".
                        while (passes < 99 && htmlTest.Contains(htmlCheck))
                        {
                            int nextEnd =
                                result.IndexOf(htmlEnd,
                                    htmls[htmlIndex].start + htmls[htmlIndex].code.Length + htmls[htmlIndex].length + extension + 1);
                            if (nextEnd == -1)
                            {
                                extension = htmls[htmlIndex].length - 1;
                                break;
                            }
                            htmlTest =
                                result.Substring(
                                    htmls[htmlIndex].start + htmls[htmlIndex].code.Length + htmls[htmlIndex].length + extension + 1,
                                    nextEnd - (htmls[htmlIndex].start + htmls[htmlIndex].code.Length + htmls[htmlIndex].length + extension + 1));
                            extension = nextEnd - (htmls[htmlIndex].start + htmls[htmlIndex].code.Length + htmls[htmlIndex].length);
                            passes++;
                        }
                        htmls[htmlIndex].length += extension;
                        // An invalid entry is never stripped, so its characters stay in the text
                        // and are typed like any others.
                        if (htmls[htmlIndex].start + htmls[htmlIndex].length > result.Length)
                            htmls[htmlIndex].valid = false;
                        if (htmls[htmlIndex].length < 0)
                        {
                            Debug.LogWarning("TypeBox [InitializeTextToDisplay] : Matching html end code for '" +
                                             htmls[htmlIndex].code +
                                             "' not found. Will ignore html code strip.");
                            htmls[htmlIndex].valid = false;
                        }
                        else
                            htmls[htmlIndex].end = htmlEnd;
                    }
                }
            position++;
        }
        if (htmls == null)
            return textToDisplay;

        // htmlAdjust[x] counts the tag characters removed before tag x. That is the code of each
        // earlier valid tag, plus its end when x starts beyond that tag's start + length + end
        // length. For "<b>ab</b><i>cd</i>", the <i> at 9 gets 3+4=7 and moves to 2 in "abcd".
        int[] htmlAdjust = new int[htmls.Length];
        if (htmls.Length > 1)
        {
            for (int x = 0; x < htmls.Length; x++)
            {
                int adjust = 0;
                if (x > 0)
                {
                    for (int g = x - 1; g > -1; g--)
                    {
                        if (htmls[g].valid)
                        {
                            adjust = adjust + htmls[g].code.Length;
                            if (htmls[x].start > htmls[g].start + htmls[g].length + htmls[g].end.Length)
                                adjust = adjust + htmls[g].end.Length;
                        }
                    }
                    htmlAdjust[x] = adjust;
                }
            }
        }
        int j = 0;
        foreach (int k in htmlAdjust)
        {
            htmls[j].start = htmls[j].start - k;
            j++;
        }
        // Tags are removed in text order, and each adjusted start matches its place in the partly
        // stripped string at that moment. The end is cut first, because removing the code first
        // would shift the end by code.Length.
        foreach (Html h in htmls)
        {
            if (h.valid)
            {
                result = result.Remove((h.start + h.code.Length + h.length), h.end.Length);
                result = result.Remove(h.start, h.code.Length);
            }
        }
        Html[] validHtmls = new Html[htmls.Length];
        int validCount = 0;
        foreach (Html h in htmls)
        {
            if (h.valid)
            {
                validHtmls[validCount] = h;
                validCount++;
            }
        }
        htmls = new Html[validCount];
        for (int n = 0; n < validCount; n++)
            htmls[n] = validHtmls[n];
        // If a tag's raw end lands inside a later tag's range, htmls is emptied, and the text is
        // typed already stripped with no formatting restored.
        for (int g = 0; g < htmls.Length - 1; g++)
        {
            int tagEnd = htmls[g].start + htmlAdjust[g] + htmls[g].code.Length + htmls[g].length;
            for (int h = g + 1; h < htmls.Length; h++)
            {
                if (tagEnd >= (htmls[h].start + htmlAdjust[h]) &&
                    tagEnd < (htmls[h].start + htmlAdjust[h] + htmls[h].length))
                {
                    Debug.LogWarning(
                        "TypeBox [InitializeTextToDisplay] : Invalid Rich Text markup detected at Rich Text code #" +
                        g + " conflicting with #" + h +
                        ". Markup start and end codes must be within another markup range, or both outside the range. Will remove all markup found.");
                    htmls = new Html[0];
                    break;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Draws every frame, including after typing ends, since done stops only Update.
    /// </summary>
    void OnGUI()
    {
        GUIStyle style = new GUIStyle(GUI.skin.box);
        if (textFont != null)
            style.font = textFont;
        style.normal.textColor = textColor;
        style.alignment = TextAnchor.UpperLeft;
        style.wordWrap = true;
        if (background != null)
            style.normal.background = background;
        float width = Screen.width;
        float height = Screen.height;
        Rect box = textBox;
        // Position x and y are added as screen proportions before scaling, z rounded sets
        // GUI.depth, and scale multiplies width and height.
        if (inheritTransforms)
        {
            box.x += gameObject.transform.position.x;
            box.y += gameObject.transform.position.y;
            GUI.depth = Mathf.RoundToInt(gameObject.transform.position.z);
            box.width *= gameObject.transform.localScale.x;
            box.height *= gameObject.transform.localScale.y;
        }
        box.x *= width;
        box.y *= height;
        box.width *= width;
        box.height *= height;

        if (textPadding < 0)
            textPadding = Mathf.Clamp(textPadding, 0, box.width / 2);

        // Padding is a proportion of screen height for top and bottom, and of screen width for
        // left and right.
        RectOffset padding = new RectOffset();
        padding.top = Mathf.RoundToInt(textPadding * height);
        padding.left = Mathf.RoundToInt(textPadding * width);
        padding.right = padding.left;
        padding.bottom = padding.top;
        style.padding = padding;

        // Font size scales against a 1024-pixel width, so 20 on a screen 1280 pixels wide becomes
        // 25.
        style.fontSize = Mathf.RoundToInt(width / 1024 * fontSize);

        // With a 0.5 second delay and a 0.1 interval, the box appears when 0.1 seconds of delay
        // remain.
        if (delayTimer <= letterTypeInterval)
        {
            GUI.Box(box, currentTextDisplay, style);
        }
    }
}
