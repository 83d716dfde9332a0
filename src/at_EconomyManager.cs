using UnityEngine;

[AddComponentMenu("Adventure Toolkit/Event/Economy Manager")]

public class at_EconomyManager : MonoBehaviour {

/*

This component acts as a general manager for any type of game economy, which can be tracked as a value. Economies can be used to represent anything from number of credits left in a bank account to health remaining to item count to a timer to various other currencies.

Monitor the object's economyDisplay property to see the economy as it should be displayed to the player. To influence or use this object's value, ask the parent game object for this Economy Manager component. From there, use the TriggerCount function to modify the economy, which keeps the configured limits and marks in effect.

*/

public enum econType {IntegerNum, FloatNum, PercentNum, TimeSec, TimeMinSec, TimeMinSecHun};
public enum markAction {Activate, Deactivate, Toggle};

[System.Serializable]

public class EconPoint{
[Tooltip("Optional name for this Economy Mark. This overwrites the default 'Element 0' label.")]
public string markLabel; //Gives the Economy Mark a custom label, if a label is desired, overwriting 0.
[Tooltip("The economy value to detect and act upon.")]
public float markValue; //The economy value to detect and act upon.
[Tooltip("The object to act upon when the Mark Value is reached. The object will be activated or deactivated or toggled.")]
public GameObject onMarkTrigger; //The object to act upon when the Mark Value is reached. The object will be activated or deactivated or toggled.
[Tooltip("The action to take once the Mark Value is reached.")]
public markAction onMarkAction; //The action to take once the Mark Value is reached.
}

[Tooltip("The type of economy this manager is to track. This type determines values tracked as well as display. If a Time type, will act as a timer when triggered.")]
public econType economyType; //The type of economy this manager is to track. This type determines values tracked as well as display. If a Time type, will act as a timer when triggered.
[Tooltip("The minimum value the economy can reach.")]
public float economyMin; //The minimum value the economy can reach.
[Tooltip("The maximum value the economy can reach.")]
public float economyMax; //The maximum value the economy can reach.
[Tooltip("The starting value of the economy.")]
public float economyStart; //The starting value of the economy.
[Tooltip("The decimal place to round the economy value. If the Economy Type is Integer Num, this property is ignored.")]
public int economyRoundTo; //The decimal place to round the economy value. If the Economy Type is Integer Num, this property is ignored.
[Tooltip("A list of values of this economy, that when reached, various actions may be performed as a result.")]
public EconPoint[] economyMarks; //A list of triggers based on a particular value. The element's index in this array is not important, but it's display and function is.

[Tooltip("If true, will display the economy value in the viewport.")]
public bool displayEconomy = true; //If true, will display the economy value on the viewport.
[Tooltip("The font size of the economy value display. This is the font size as displayed at a screen width of 1024 pixels, and will be scaled appropriately.")]
public int displayFontSize = 20; //The font size of the economy value display, at a screen base resolution of 1024 pixels. This font size will be scaled appropriately.
[Tooltip("The color of the economy value display.")]
public Color displayColor = Color.white; //The color to display the economy value.
[Tooltip("The text to display for this economy. This value is automatically updated at runtime.")]
public string economyDisplay; //The display text of this economy. This value is automatically updated at runtime.
[Tooltip("The top edge of the economy value display, expressed as a ratio of vertical screen space, which is typically a number between zero and one.")]
public float displayTop; //The top edge of the economy value display.
[Tooltip("The left edge of the economy value display, expressed as a ratio of horizontal screen space, which is typically a number between zero and one.")]
public float displayLeft; //The left edge of the economy value display.
[Tooltip("The layer order of the economy value display. The larger the number, the more behind the layer is configured to display the economy value.")]
public int displayDepth; //The depth this economy value is displayed at. The larger the number, the more behind the display is.

bool logging; //A variable to hold whether the game is a debug build or not.
/// <summary>
/// The live value, kept within min and max by EconomyCheck and Update.
/// </summary>
float economyCount; //The count for this particular economy instance.
/// <summary>
/// Value at the end of the previous check; marks fire only when the value moves onto or across
/// them.
/// </summary>
float oldCount; //The count of the economy after the last update, which will be compared to the current count.
bool timeRunning; //Whether the time count is counting in this instance.
/// <summary>
/// Rate in units per second: -1 counts down one unit each second, 0.5 counts up one unit every two
/// seconds.
/// </summary>
float timeMultiplier; //How much time should count - 1 = 1 second, -1 = 1 second down.

//--- Awake() ---//

void Awake(){
	logging = Debug.isDebugBuild;
}

//--- Start() ---//

void Start(){

/*

The Start() function on checks the values of the Start() arrays and top-level properties to make sure some obvious configuration errors are detected.

*/

	//Fail if the max is not greater than the min.
	if (economyMax <= economyMin){
		// Other checks still run after this, so one pass reports every error found.
		if (logging) Debug.LogError("--- EconomyManager [Start] : " + gameObject.name + " Economy Max is less than or equal to Economy Min. Aborting.");
		enabled = false;
	}
	
	//Cap economyStart if defined illegally
	if (economyStart < economyMin){
		if (logging) Debug.LogWarning("--- EconomyManager [Start] : " + gameObject.name + " Economy Start is less than Economy Min. Will set to Economy Min.");
		economyStart = economyMin;
	}
	if (economyStart > economyMax){
		if (logging) Debug.LogWarning("--- EconomyManager [Start] : " + gameObject.name + " Economy Start is more than Economy Max. Will set to Economy Max.");
		economyStart = economyMax;
	}
	
	//Rounding fixes.
	if (economyType == econType.FloatNum && economyRoundTo < 1){
		if (logging) Debug.LogWarning("--- EconomyManager [Start] : " + gameObject.name + " Economy Round To is set to less than 1 decimal place, yet the Economy Type is Float Num. Will set to one.");
		economyRoundTo = 1;
	}
	else if (economyType != econType.IntegerNum && economyRoundTo < 0){
		if (logging) Debug.LogWarning("--- EconomyManager [Start] : " + gameObject.name + " Economy Round To is set to an invalid number. Will set to zero.");
		economyRoundTo = 0;
	}
	
	//We have to have at least one element in the Economy Marks array, or nothing will happen.
	if ((economyMarks == null || economyMarks.Length < 1) && !displayEconomy){
		if (logging) Debug.LogWarning("--- EconomyManager [Start] : " + gameObject.name + " Economy Marks is empty, yet Display Economy is set to false, so nothing will be done or displayed. Will ignore.");
	}
	
	//Abort if invalid display font size is set.
	if (displayFontSize <= 0){
		if (logging) Debug.LogError("--- EconomyManager [Start] : " + gameObject.name + " Display Font Size is invalid. Aborting.");
		enabled = false;
	}

	//Check Economy Marks
	if (economyMarks.Length > 0){
		// Marks outside the range are only reported; they stay in the array and are still tested
		// in EconomyCheck.
		foreach (EconPoint thisMark in economyMarks){
			//Min cannot be less than.
			if (thisMark.markValue <  economyMin){
				if (logging) Debug.LogWarning("--- EconomyManager [InitMarks] : "+ gameObject.name + " Economy Mark '"+ thisMark.markLabel + "' Mark Value is less then Economy Min. Will ignore.");
			//Max cannot be more than.
			} else if (thisMark.markValue > economyMax){
				if (logging) Debug.LogWarning("--- EconomyManager [InitMarks] : "+ gameObject.name + " Economy Mark '"+ thisMark.markLabel + "' Mark Value is more than Economy Max. Will ignore.");
			}
		}
	}
	
	//Do initialization.
	economyCount = economyStart;
	// Setting both to the same value means a mark equal to the start value does not fire until the
	// count moves.
	oldCount = economyStart;
}

//--- Update ---//

void Update(){

/*

The Update() function updates the amount of currency for this object and checks for triggers.

*/

	//We don't bother if we're not timeRunning.
	if (!timeRunning) return;
	
	//We need to update the economyCount so we're comparing apples to apples.
	economyCount += Time.deltaTime * timeMultiplier;
	
	//We need this to stop when we hit a max or min so we don't keep increasing. We also have to set the min or max value because we want clean numbers triggering marks, and since we're dealing in fractional seconds here, the count may skirt right over a round number.
	if (economyCount < economyMin)
		economyCount = economyMin;
	// Clamping in Update lets the timer land exactly on a limit, so a mark at 0 fires instead of
	// being skipped between frames.
	if (economyCount > economyMax)
		economyCount = economyMax;

	//Now we have to make sure that the new count didn't just pass right by one of our marks. EconomyCheck() keeps track of whether a mark is crossed.
	EconomyCheck();
}

//--- TriggerCount ---//

public void TriggerCount(float amount){
	
/*

This is a special method to change the economy currency amount. For economies that are not a Time type, the amount is added to the economy count, and the count is then rounded, capped and checked against the marks each time this method is called.

This method is typically called from another script. For example, to subtract 10 health from a character (represented by Health economy manager) when a collision occurs:

	((at_EconomyManager) GetComponent(typeof(at_EconomyManager))).TriggerCount(-10f);

To add 10 health to a character (represented by Health economy):

	((at_EconomyManager) GetComponent(typeof(at_EconomyManager))).TriggerCount(10f);
	
To add one to an item count when an item is collected:

	((at_EconomyManager)GetComponent(typeof(at_EconomyManager))).TriggerCount(1f);
	
For timer purposes, this method will start counting time when a currency amount is passed in that is not zero, and it will stop counting when the currency amount is zero. The amount is the rate of counting per second: positive amounts count up, negative amounts count down.

For example, a timer counting down from 20 seconds would be started with:

	((at_EconomyManager)GetComponent(typeof(at_EconomyManager))).TriggerCount(-1f);
	
A timer counting up from 0 seconds would be started with:

	((at_EconomyManager)GetComponent(typeof(at_EconomyManager))).TriggerCount(1f);

The count holds at Economy Min or Economy Max once reached.

Therefore, in an entirely scripted story, the timer could be controlled with:

TriggerCount (-1); //Starts counting down.

Time passes...

TriggerCount (0); //Ends the timer, no matter what time it is, and freezes the count at that time.

TriggerCount (1); //Restarts the timer counting up from the frozen count.
*/
	
	//If the economy is a timer, it does not need to be a trigger. It's set the way it is.
	if (economyType == econType.TimeSec || economyType == econType.TimeMinSec || economyType == econType.TimeMinSecHun){
		//True if the amount is not zero, false if it is.
		timeRunning = (amount != 0);
		
		//Scale multiplier for count against time, or it'll count crazy.
		if (timeRunning)
			timeMultiplier = amount;
		else timeMultiplier = 0;
		
	} else {

		//Add first to the current amount...
		economyCount += amount;
		
		//Then do a check on it.
		EconomyCheck();
	}
}

//--- EconomyCheck ---//

void EconomyCheck(){

/*

The EconomyCheck() function performs the actual work of checking the economyCount property against a variety of conditions and triggering specific actions when necessary.

*/
	//First we have to round the economy count because we need clean numbers to calculate marks. A running timer is not rounded, or each frame's progress would be undone; its marks are caught as they are passed.
	if (economyType == econType.IntegerNum)
		economyCount = Mathf.RoundToInt (economyCount);
	else {
		// Rounding to N places: with N = 2, 3.14159 becomes 314 / 100 = 3.14.
		if (economyRoundTo >= 0 && !timeRunning)
			economyCount = (Mathf.RoundToInt (economyCount * Mathf.Pow (10, economyRoundTo)) / Mathf.Pow (10, economyRoundTo));
	}
	//now cap it to max and min values
	if (economyCount < economyMin)
		economyCount = economyMin;
	else if (economyCount > economyMax)
		economyCount = economyMax;

	//Now do the check for marks crossed
	if (economyMarks.Length > 0){
		// Every crossed mark fires in array order, so several marks crossed in one jump all act
		// within the same call.
		foreach (EconPoint thisMark in economyMarks){
			//Check for reaching compare.
			if (MarkCheck (thisMark.markValue)){
				
				//Only one of activate, deactivate, or toggle. Not sure why you'd want to do more than this.
				if (thisMark.onMarkTrigger != null){
					// Deactivate leaves the flag false; Toggle inverts the target's own
					// activeSelf.
					bool actionFlag = false;
					if (thisMark.onMarkAction == markAction.Activate) actionFlag = true;
					if (thisMark.onMarkAction == markAction.Toggle) actionFlag = !thisMark.onMarkTrigger.activeSelf;
					thisMark.onMarkTrigger.SetActive (actionFlag);
				}
			}
		}
	}
	
	//Now store our count for the next time.
	oldCount = economyCount;
}

//--- MarkCheck ---//

bool MarkCheck(float compareCount){

/*

The MarkCheck() function compares itself against a passed in value and decides if the mark being checked is valid of not, based on the possibilities of equating the mark value to an in economy count value, the mark is passed, or the economy count is passed.

*/

	bool checkResult = false;
	
	//If counts are the same, don't bother.
	if (oldCount == economyCount) checkResult = false;
	
	//If economy equals compare, then this is a mark.
	else if (economyCount == compareCount) checkResult = true;
	
	//If old count less than compare and comparet is less than economy, then this is a pass.
	else if (oldCount < compareCount && compareCount < economyCount) checkResult = true;

	//If old count more than compare and comparet is more than economy, then this is a pass.
	else if (oldCount > compareCount && compareCount > economyCount) checkResult = true;

	// Float equality works here because the count is rounded and clamped first; with no movement
	// nothing fires, even when the count sits on a mark.
	return checkResult;

}

//--- OnGUI ---//

void OnGUI(){

/*

The OnGUI() function constructs the display value of the economy value audited here, and then calculates the position onscreen this value should appear in real screen coordinates based on a human measurement, which this system calls screen space. So, a output top value of 0.25 will result in a display top of 25% of the screen from the top, regardless of screen resolution.

*/

	//If we're not displaying, don't bother.

	if (!displayEconomy) return;
	
	//Configure style based on the properties
	GUIStyle displayStyle = new GUIStyle();
	
	//We always scale by a base screen width of 1024 pixels to make things uniform in appearance across different factors.
	displayStyle.fontSize = Mathf.RoundToInt (displayFontSize * (Screen.width / 1024.0f));
	// Font size scales with screen width: 20 at a 2048-pixel width becomes 40.
	displayStyle.normal.textColor = displayColor;
	
	//This is the text value to display
	GUIContent displayText = new GUIContent();
	
	//Use the count as is if we're not time.
	if (economyType == econType.IntegerNum || economyType == econType.FloatNum || economyType == econType.PercentNum) displayText.text = economyCount.ToString();
	
	//Otherwise, convert time into appropraite string.
	else {
	
		//Calculate values for time displays
		int theMin = 0;
		// Pad character for the two-digit minutes, seconds and hundredths fields.
		char zero = '0';
		// Counted in whole hundredths, so 75.7 gives minutes 1, seconds 15 and hundredths 70.
		int hundredths = Mathf.RoundToInt (economyCount * 100);

		//Don't do the minutes display if this isn't a minute type
		if (economyType != econType.TimeSec)
			theMin = hundredths / 6000;
		
		int theSec = hundredths / 100 - (theMin * 60);
		int theHun = hundredths % 100;

		//Mins:Secs:Hundredths
		if (economyType == econType.TimeMinSecHun) displayText.text = theMin.ToString().PadLeft(2, zero) + ":" + theSec.ToString().PadLeft(2, zero) + "." + theHun.ToString().PadLeft(2, zero);
		//Mins:Secs
		else if (economyType == econType.TimeMinSec) displayText.text = theMin.ToString().PadLeft(2, zero) + ":" + theSec.ToString().PadLeft(2, zero);
		//Secs
		else if (economyType == econType.TimeSec) displayText.text = theSec.ToString();
	}
	
	//If there is a %, add it.
	if (economyType == econType.PercentNum)
		displayText.text += "%";
	
	//Save current display.
	economyDisplay = displayText.text;
	
	//Depth the layer back so it looks like it's in the scene.
	GUI.depth = displayDepth;
	
	//Display the value 
	GUI.Label (new Rect( displayLeft * Screen.width, displayTop * Screen.height, 1.0f, 1.0f), displayText, displayStyle);
}

}
