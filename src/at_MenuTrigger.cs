/*
 * Switches scene objects on or off in response to the buttons of an at_MenuManager, matching each
 * ButtonControl to a button by its label. Start checks the setup, then InitializeButtonPress
 * records each button's current pressed state in buttonPress. Every frame, EvaluateButtons
 * compares that stored state with the live one to act on presses, releases or the pressed state.
 * Only after that does UpdateButtonPress store the live states for the next frame.
 */
using UnityEngine;

[AddComponentMenu("Adventure Toolkit/Interaction/Menu Trigger")]
public class at_MenuTrigger : MonoBehaviour
{
    [Tooltip("The Menu Manager object that defines the buttons this tool will monitor.")]
    public at_MenuManager menuManager;
    [Tooltip("A list of controls matching the list of buttons found on the Menu Manager.")]
    public ButtonControl[] buttonControls;

    private bool logging;
    /// <summary>
    /// buttonPress[i] holds the pressed state of the button for buttonControls[i] as of the last
    /// frame, so it is indexed like buttonControls.
    /// </summary>
    private bool[] buttonPress;
    /// <summary>
    /// Press and un-press only ever activate the target, and only on a change of state. The match
    /// and opposite modes set the target active to the stored pressed state, or to its inverse, on
    /// every evaluation.
    /// </summary>
    public enum ButtonAct{activateOnPress=0,activateOnUnPress=1,activeMatchPress,activeOppositePress}

    void Awake()
    {
        logging = Debug.isDebugBuild;
    }

    // Use this for initialization
    void Start()
    {
        // Each failed check below disables the component, and Update then never runs, so the
        // per-frame loops can assume a Menu Manager, a non-empty control list and matched labels.
        // A menu destroyed as a duplicate on returning to its scene gives way to the kept one.
        if (menuManager == null)
            menuManager = FindObjectOfType(typeof(at_MenuManager)) as at_MenuManager;
        if (menuManager == null)
        {
            if (logging)
                Debug.LogError("--- MenuTrigger [Start] : " +
                               gameObject.name + " Menu Manager is missing. Aborting.");
            enabled = false;
        }

        if (buttonControls == null || buttonControls.Length == 0)
        {
            if (logging)
                Debug.LogError("--- MenuTrigger [Start] : " +
                               gameObject.name + " Button Controls list is empty. Aborting.");
            enabled = false;
        }

        // Check to make sure those on the list exist on the Menu Manager
        if (enabled)
        {
            // A label with no matching button stops the scan at once, while missing targets are
            // each reported and the scan goes on.
            for (int i = 0; i < buttonControls.Length; i++)
            {
                bool foundName = false;

                foreach (at_MenuManager.MenuButton btn in menuManager.buttons)
                    if (btn.buttonLabel == buttonControls[i].buttonLabel)
                        foundName = true;

                if (!foundName)
                {
                    if (logging)
                        Debug.LogError("--- MenuTrigger [Start] : " +
                                       gameObject.name + " Button Controls element # " + i + " '" +
                                       buttonControls[i].buttonLabel +
                                       "' Button Name has no match in " + menuManager.name +
                                       " Buttons elements. Aborting.");
                    enabled = false;
                    break;
                }

                if (buttonControls[i].targetObject == null)
                {
                    if (logging)
                        Debug.LogError("--- MenuTrigger [Start] : " +
                                       gameObject.name + " Button Control element # " + i + " '" +
                                       buttonControls[i].buttonLabel +
                                       "' Target Object is missing. Aborting.");
                    enabled = false;
                }
            }
        }

        if (enabled)
        {
            // buttonPress must be filled before the first evaluation. Because it equals the live
            // state at this point, press and un-press cannot fire during Start.
            InitializeButtonPress();
            EvaluateButtons();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Evaluating before storing the new states is what lets a change be seen. A button pressed
        // this frame still has false in buttonPress, so activateOnPress fires; UpdateButtonPress
        // then stores true, so it does not fire again next frame.
        EvaluateButtons();
        UpdateButtonPress();
    }

    /// <summary>
    /// Match and opposite targets are set here from the live state, because EvaluateButtons only
    /// reads the stored copy.
    /// </summary>
    void InitializeButtonPress()
    {
        buttonPress = new bool[buttonControls.Length];
        int k = 0;
        foreach (ButtonControl bc in buttonControls)
        {
            foreach (at_MenuManager.MenuButton btn in menuManager.buttons)
                if (btn.buttonLabel == bc.buttonLabel)
                    buttonPress[k] = btn.buttonPressed;
            k++;
        }

        for (int i = 0; i < buttonControls.Length; i++)
        {
            if (buttonControls[i].buttonAction == ButtonAct.activeMatchPress ||
                buttonControls[i].buttonAction == ButtonAct.activeOppositePress)
            {
                foreach (at_MenuManager.MenuButton btn in menuManager.buttons)
                {
                    if (btn.buttonLabel != buttonControls[i].buttonLabel)
                        continue;
                    if (buttonControls[i].buttonAction == ButtonAct.activeMatchPress)
                        buttonControls[i].targetObject.SetActive(btn.buttonPressed);
                    else
                        buttonControls[i].targetObject.SetActive(!btn.buttonPressed);
                }
            }
        }
    }

    /// <summary>
    /// Stores the live state of the first button carrying each control's label; a label that is not
    /// found leaves the old value in place.
    /// </summary>
    void UpdateButtonPress()
    {
        int k = 0;
        foreach (ButtonControl bc in buttonControls)
        {
            foreach (at_MenuManager.MenuButton btn in menuManager.buttons)
            {
                if (btn.buttonLabel == bc.buttonLabel)
                {
                    buttonPress[k] = btn.buttonPressed;
                    break;
                }
            }
            k++;
        }
    }

    /// <summary>
    /// Match and opposite targets follow buttonPress, which is the state stored at the end of the
    /// previous frame, so they change one frame after the button does.
    /// </summary>
    void EvaluateButtons()
    {
        int i = 0;
        foreach (ButtonControl bc in buttonControls)
        {
            if (bc.buttonAction == ButtonAct.activateOnPress)
            {
                foreach (at_MenuManager.MenuButton btn in menuManager.buttons)
                {
                    if (btn.buttonLabel == bc.buttonLabel)
                    {
                        if (!buttonPress[i] && btn.buttonPressed)
                            bc.targetObject.SetActive(true);
                    }
                }
            }
            else if (bc.buttonAction == ButtonAct.activateOnUnPress)
                {
                    foreach (at_MenuManager.MenuButton btn in menuManager.buttons)
                    {
                        if (btn.buttonLabel == bc.buttonLabel)
                        {
                            // Un-press fires only on a change from a stored pressed state to a
                            // live released one.
                            if (buttonPress[i] && !btn.buttonPressed)
                                bc.targetObject.SetActive(true);
                        }
                    }
                }
            else if (bc.buttonAction == ButtonAct.activeMatchPress)
                    bc.targetObject.SetActive(buttonPress[i]);
            else if (bc.buttonAction == ButtonAct.activeOppositePress)
                    bc.targetObject.SetActive(!buttonPress[i]);
            i++;
        }
    }

    /// <summary>
    /// One inspector row: which button to watch, how to respond, and which object to switch.
    /// </summary>
    [System.Serializable]
    public class ButtonControl
    {
        [Tooltip("The button label as found on the Menu Manager.")]
        public string buttonLabel;
        [Tooltip("The button action to monitor. This also governs how to act upon the Target Object, based on the pressed state of the button.")]
        public ButtonAct buttonAction;
        [Tooltip("The object to act upon once the button action is detected. The action will either activate or deactivate the object, based on the Button Action and the pressed state of the button.")]
        public GameObject targetObject;
    }
}
