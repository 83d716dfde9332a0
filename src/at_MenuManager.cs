using UnityEngine;

// Display customized menu buttons and text controls, track button
// toggles and send signals to a Scene Manager to respond to each.
[AddComponentMenu("Adventure Toolkit/Interaction/Menu Manager")]
public class at_MenuManager : MonoBehaviour
{
	[System.Serializable]
	public class MenuButton
	{
		[Tooltip("The name of the button and text of the button label.")]
		public string buttonLabel;
		[Tooltip("The toggled button label displayed when Button Pressed is true.")]
		public string buttonAltLabel;
		[Tooltip("The text to display in the tooltip area when the cursor hovers over this button.")]
		public string buttonTooltip;
		[Tooltip("The top edge of the button, expressed as a ratio of vertical screen space. Typically, a number between zero and one.")]
		public float buttonTop;
		[Tooltip("The left edge of the button, expressed as a ratio of horizontal screen space. Typically, a number between zero and one.")]
		public float buttonLeft;
		[Tooltip("The height of the button, expressed as a ratio of vertical screen space. Typically, a number between zero and one.")]
		public float buttonHeight;
		[Tooltip("The width of the button, expressed as a ratio of horizontal screen space. Typically, a number between zero and one.")]
		public float buttonWidth;
		[Tooltip("The current toggle state of this button control. This is automatically updated at runtime.")]
		public bool buttonPressed;
		[Tooltip("If true, this button will display only if Display Button is toggled on.")]
		public bool conditionalDisplay;
		[Tooltip("If Conditional Display is true, the button control at this index must be toggled on for this button to display.")]
		public int displayButton;
		[Tooltip("If true, this button will display with the Disabled Button Style and be disabled if any of the Disabled Buttons are toggled on.")]
		public bool conditionalEnabled;
		[Tooltip("A list of button indexes that can disable this button if pressed.")]
		public int[] disableButtons;
	}
	
	[System.Serializable]
	public class MenuText
	{
		[Tooltip("Text to display in this control by default.")]
		public string defaultText;
		[Tooltip("The current text. This is automatically updated at runtime.")]
		public string modifiedText;
		[Tooltip("If true, this text control is for display purposes only. If false, the text is editable.")]
		public bool readOnly;
		[Tooltip("The top edge of the text control, expressed as a ratio of vertical screen space.")]
		public float textTop;
		[Tooltip("The left edge of the text control, expressed as a ratio of horizontal screen space.")]
		public float textLeft;
		[Tooltip("The height of the text control, expressed as a ratio of vertical screen space.")]
		public float textHeight;
		[Tooltip("The width of the text control, expressed as a ratio of horizontal screen space.")]
		public float textWidth;
	}
	
	[Tooltip("Each button control on the menu.")]
	public MenuButton[] buttons;
	[Tooltip("The font size the button labels should appear as at a screen width of 1024 pixels. This value will override the font size defined in its GUIStyle.")]
	public int buttonFontSize;
	[Tooltip("The GUI Style defining the button appearance when enabled.")]
	public GUIStyle buttonStyle;
	[Tooltip("The GUI Style defining the button appearance when disabled.")]
	public GUIStyle disabledButtonStyle;
	[Tooltip("The Audio Clip to play upon button press if the signal was received by the Scene Manager. This audio can be configured to mute per the Scene Manager's SfxOption toggle control.")]
	public AudioClip buttonPressSfx;
	[Tooltip("Each text control and display on the menu.")]
	public MenuText[] text;
	[Tooltip("The font size the read only text should appear as at a screen width of 1024 pixels. This value will override the font size defined in its GUIStyle.")]
	public int textFontSize;
	[Tooltip("The GUIStyle defining the appearance of read-only text.")]
	public GUIStyle textReadOnlyStyle;
	[Tooltip("The font size the input text should appear as at a screen width of 1024 pixels. This value will override the font size defined in its GUIStyle.")]
	public int textInputFontSize;
	[Tooltip("The GUIStyle defining the appearance of text input.")]
	public GUIStyle textInputStyle;
	[Tooltip("The top edge of the tool tip display, expressed as a ratio of vertical screen space.")]
	public float tooltipTop;
	[Tooltip("The left edge of the tool tip display, expressed as a ratio of horizontal screen space.")]
	public float tooltipLeft;
	[Tooltip("The height of the tool tip display, expressed as a ratio of vertical screen space.")]
	public float tooltipHeight;
	[Tooltip("The width of the tool tip display, expressed as a ratio of horizontal screen space.")]
	public float tooltipWidth;
	[Tooltip("The font size the tooltips should appear as at a screen width of 1024 pixels. This value will override the font size defined in its GUIStyle.")]
	public int tooltipFontSize;
	[Tooltip("The GUIStyle defining the appearance of tooltips.")]
	public GUIStyle tooltipStyle;
	
	float screenWidth;
	float screenHeight;
	int ScaledButtonFontSize;
	int ScaledTextFontSize;
	int ScaledTextInputFontSize;
	int ScaledTooltipFontSize;
	
	at_SceneManager sceneMgr;
	
	// Initialize the button toggle state
	void Awake()
	{
		screenWidth = Screen.width;
		screenHeight = Screen.height;

		// Pressed states and edited text are reset before any Start, so values saved in the scene
		// never carry over into play and the Scene Manager's Start can mark its Cycle buttons.
		for (int idx = 0; idx < buttons.Length; idx++)
			buttons[idx].buttonPressed = false;
		
		for (int idx = 0; idx < text.Length; idx++)
			text[idx].modifiedText = text[idx].defaultText;
	}
	
	// A scene manager must be assigned for this menu system to
	// notify it of events. Retrieve or create an audio player
	// to trigger button sound.
	public void SetSceneManager(at_SceneManager manager)
	{
		sceneMgr = manager;
		AudioSource audioSrc = gameObject.GetComponent<AudioSource>();
		// An AudioSource is added if missing so the press sound can play on this object.
		if (audioSrc == null) audioSrc = gameObject.AddComponent<AudioSource>();
		if (buttonPressSfx != null) audioSrc.clip = buttonPressSfx;
		audioSrc.playOnAwake = false;
		audioSrc.spread = 0.0f;
		// A zero spatial blend plays the sound as 2D, at the same volume wherever the listener is.
		audioSrc.spatialBlend = 0.0f;
	}
	
	// Render the GUI buttons and text (OnGUI is called automatically).
	void OnGUI()
	{
		// Store these values to handle changed screen sizes at runtime
		screenWidth = Screen.width;
		screenHeight = Screen.height;
		
		// Update GUI font sizes defined in component methods to be preserved along
		// with custom style settings; use ScreenWidth vs 1024f to base on a 1024 x 768 screen
		ScaledButtonFontSize = Mathf.RoundToInt(screenWidth * (buttonFontSize/1024.0f));
		ScaledTextFontSize = Mathf.RoundToInt(screenWidth * (textFontSize/1024.0f));
		ScaledTextInputFontSize = Mathf.RoundToInt(screenWidth * (textInputFontSize/1024.0f));
		ScaledTooltipFontSize = Mathf.RoundToInt(screenWidth * (tooltipFontSize/1024.0f));
		
		// Apply updated fonts with custom styles
		textReadOnlyStyle.fontSize = ScaledTextFontSize;
		textInputStyle.fontSize = ScaledTextInputFontSize;
		
		// Display text controls and displays
		for (int idx = 0; idx < text.Length; idx++)
		{
			if (text[idx].readOnly)
				GUI.Label(new Rect( (screenWidth * text[idx].textLeft), (screenHeight * text[idx].textTop), (screenWidth * text[idx].textWidth), (screenHeight * text[idx].textHeight) ), text[idx].modifiedText, textReadOnlyStyle);
			else
				text[idx].modifiedText = GUI.TextField(new Rect( (screenWidth * text[idx].textLeft), (screenHeight * text[idx].textTop), (screenWidth * text[idx].textWidth), (screenHeight * text[idx].textHeight) ), text[idx].modifiedText, textInputStyle);
		}
		
		// Apply updated fonts with custom styles
		buttonStyle.fontSize = ScaledButtonFontSize;
		disabledButtonStyle.fontSize = ScaledButtonFontSize;
		tooltipStyle.fontSize = ScaledTooltipFontSize;
		
		// Display buttons
		for (int idx = 0; idx < buttons.Length; idx++)
		{
			// Show buttons that are conditionally dependent on another button and it
			// is pressed; automatically show unconditional buttons
			if ((buttons[idx].conditionalDisplay == false) || (buttons[buttons[idx].displayButton].buttonPressed == true))
			{
				string tooltip = buttons[idx].buttonTooltip;
				
				// Show button labels dependent on toggle-able state.
				string label;
				if (buttons[idx].buttonPressed == false)
					label = buttons[idx].buttonLabel;
				else
					label = buttons[idx].buttonAltLabel;
				
				float left = (buttons[idx].buttonLeft * screenWidth);
				float top = (buttons[idx].buttonTop * screenHeight);
				bool forceDisableButton = false;
				
				// Disable this button if any of its disabling buttons are pressed
				if (buttons[idx].conditionalEnabled == true)
					for (int idy = 0; idy < buttons[idx].disableButtons.Length; idy++)
						if (buttons[buttons[idx].disableButtons[idy]].buttonPressed == true)
						{
							forceDisableButton = true;
							break;
						}
				
				if (forceDisableButton)
					GUI.Button(new Rect(left, top, (buttons[idx].buttonWidth * screenWidth), (buttons[idx].buttonHeight * screenHeight)), new GUIContent(label, null, tooltip), disabledButtonStyle);
				else
				{
					if (GUI.Button(new Rect(left, top, (buttons[idx].buttonWidth * screenWidth), (buttons[idx].buttonHeight * screenHeight)), new GUIContent(label, null, tooltip), buttonStyle))
					{
						// The press is toggled before the Scene Manager is called, so MenuUpdate
						// sees the new state.
						buttons[idx].buttonPressed = (!buttons[idx].buttonPressed); // Toggle button control
						
						// Call the Scene Manager to handle issued signal
						if (sceneMgr != null)
							sceneMgr.MenuUpdate();
					}
					
					// Display the tooltip of the hovered button
					GUI.Label(new Rect( (screenWidth * tooltipLeft), (screenHeight * tooltipTop), (screenWidth * tooltipWidth), (screenHeight * tooltipHeight) ), GUI.tooltip, tooltipStyle);
				}
			}
		}
	}
}
