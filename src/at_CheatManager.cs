using UnityEngine;

[AddComponentMenu("Adventure Toolkit/Event/Cheat Manager")]

public class at_CheatManager : MonoBehaviour {

/*

This Script allows actions to be triggered by strings of alphanumeric characters entered while the game object's scene is active. If the order of characters entered matches that of a defined string, the action occurs. This behavior mimics that of cheat codes in some games.

For example, if the player enters the strings "mup54" and "iddqd", and the string array includes "iddqd", the action to activate the script's associated game object will occur.

Some things to be aware of:
-No keyboard chording is allowed by this script. All alphanumeric characters must be pressed and released so Input.anyKeyDown is true.
-Special characters may not be detected properly: Keypad Enter, Keypad Plus, Keypad Minus.
-While strings are case sensitive, very odd character combinations may occur if caps lock is enabled and the opposite case for these alphanumeric characters is used. Just don't do use caps lock.
-Strings that are substrings of other strings should be avoided.

*/

public enum cheatAction {
/// <summary>
/// SetActive(true) on the object to trigger.
/// </summary>
Activate,
Deactivate,
/// <summary>
/// Flips the object's own activeSelf, not its hierarchy state.
/// </summary>
Toggle
}

[System.Serializable]

public class CheatEvent{
[Tooltip("The unique string of alphanumeric characters to check. Each of these characters must be entered in sequence to be a valid cheat code.")]
public string cheatCode; //The unique string of alphanumeric characters to check. Each of these characters must be entered in sequence to be a valid cheat code.
[Tooltip("The object to act upon when the Cheat Code is detected. The object will be activated or deactivated or toggled.")]
public GameObject objectToTrigger; //The object to act upon when the Cheat Code is detected. The object will be activated or deactivated or toggled.
[Tooltip("The action to take once the Cheat String is detected.")]
public cheatAction cheatAction; //The Cheat Code action to take.
}

[Tooltip("The cheat codes to act upon. To avoid confusion, make sure no cheat code sequence can be found within another.")]
public CheatEvent[] codes;

bool logging; //A variable to hold whether the game is a debug build or not.
private string heldString = "";

//--- Awake() ---//

void Awake(){
	logging = Debug.isDebugBuild;
}

//--- OnEnable() ---//

void OnEnable(){
	// Clearing on enable means a half-typed code never carries over from before the object was
	// disabled.
	heldString = "";
}

//--- Start() ---//

void Start(){

/*

The Start() function on checks the values of the Start() cheatSequences and top-level properties to make sure some obvious configuration errors are detected.

*/

int codeIndex = 0;
int validCodes = 0;

	foreach (CheatEvent thisCode in codes){
		
		bool validCode = false;
		
		// An empty code is skipped for counting, and in the containment scan below, where any code
		// would contain the empty string.
		if (thisCode.cheatCode == ""){
			if (logging)
				Debug.LogWarning("--- CheatManager [Start] : " + gameObject.name + " Codes element " + codeIndex + " is an empty Cheat Code. Will ignore.");
		} else validCode = true;
		
		for (int otherIndex = 0; otherIndex < codes.Length; otherIndex++){
			// IndexOf also matches an identical code, so a duplicate pair is caught here and the
			// equality branch below is never reached; each element of the pair marks itself
			// invalid.
			if (codeIndex != otherIndex && codes[otherIndex].cheatCode != "" && thisCode.cheatCode.IndexOf(codes[otherIndex].cheatCode) > -1){
				if (logging){
					// Only the log text depends on which index is larger; either way the
					// containing code is counted as invalid.
					if (codeIndex > otherIndex){
						if (thisCode.cheatCode.IndexOf(codes[otherIndex].cheatCode) == 0)
							Debug.LogWarning("--- CheatManager [Start] : " + gameObject.name + " Codes element " + codeIndex + " Cheat Code '"+thisCode.cheatCode+"' is not unique as it contains element " + otherIndex + " Cheat Code '"+codes[otherIndex].cheatCode+"' within it. Will ignore cheat code '" + thisCode.cheatCode + "'.");
						else Debug.LogWarning("--- CheatManager [Start] : " + gameObject.name + " Codes element " + codeIndex + " Cheat Code '"+thisCode.cheatCode+"' is not unique as it contains element " + otherIndex + " Cheat Code '"+codes[otherIndex].cheatCode+"' within it. This may cause confusion in using cheat codes. Will ignore.");
					} else {
						if (thisCode.cheatCode.IndexOf(codes[otherIndex].cheatCode) == 0)
							Debug.LogWarning("--- CheatManager [Start] : " + gameObject.name + " Codes element " + codeIndex + " Cheat Code '"+thisCode.cheatCode+"' is not unique as it contains element " + otherIndex + " Cheat Code '"+codes[otherIndex].cheatCode+"' within it. Will always ignore cheat code '" + codes[otherIndex].cheatCode + "'.");
						else Debug.LogWarning("--- CheatManager [Start] : " + gameObject.name + " Codes element " + codeIndex + " Cheat Code '"+thisCode.cheatCode+"' is not unique as it contains element " + otherIndex + " Cheat Code '"+codes[otherIndex].cheatCode+"' within it. Will ignore cheat code '" + codes[otherIndex].cheatCode + "' if preceeded by '" + thisCode.cheatCode.Substring(0, thisCode.cheatCode.Length-codes[otherIndex].cheatCode.Length) + "'.");
					}
				}
				validCode = false;
			} else if (codeIndex != otherIndex && thisCode.cheatCode == codes[otherIndex].cheatCode){
				if (logging)
					Debug.LogWarning("--- CheatManager [Start] : " + gameObject.name + " Codes element " + codeIndex + " Cheat Code '"+thisCode.cheatCode+"' is not unique. Will ignore.");
				validCode = false;
			}
		}
		
		if (thisCode.objectToTrigger == null){
			if (logging)
				Debug.LogWarning("--- CheatManager [Start] : " + gameObject.name + " Codes element " + codeIndex + " Cheat Code '"+thisCode.cheatCode+"' has no Object To Trigger. Will ignore.");
		} else if (validCode) validCodes++;
		
		codeIndex ++;
	}
	
	// Codes are only counted here, never removed; Update still tries every non-empty code that has
	// a target, so this check only disables the whole component when none qualify.
	if (validCodes == 0){
		if (logging) Debug.LogError("--- CheatManager [Start] : " + gameObject.name + " has no valid cheat codes. Aborting.");
		// Disabling stops Update, and OnEnable clears the held string if the component is enabled
		// again later.
		enabled = false;
	}
}

//--- Update() ---//

void Update(){
/*

The Update function does all the work on checking cheat codes against those entered by the player.

*/

string thisKey = "";

	//Check if any key is pressed so we're not constantly checking for key presses.
	if (Input.anyKeyDown) thisKey = Input.inputString; else return;

	//Get the current string value.
	int heldLength = heldString.Length;
	
	//We'll need a boolean to keep track of whether the key was accepted.
	bool keyAccepted = false;

	// We're going to go through each entry of the codes object and see if 
	// what is entered matches anything. 
	foreach (CheatEvent thisCode in codes){
	
		//We don't bother if the string and action object are empty.
		if (thisCode.cheatCode == "" || thisCode.objectToTrigger == null) continue;
	
		//We don't bother if this heldString is already the length of thisCode.cheatCode.
		if (heldLength >= thisCode.cheatCode.Length) continue;
		
		//If this heldString is empty or this heldString equals this substring of the string and the key pressed matches the next character of this string then append this letter to the heldString.
		if ((heldLength == 0 || heldString.Substring(0, heldLength) == thisCode.cheatCode.Substring(0, heldLength))
		&& thisKey == thisCode.cheatCode.Substring(heldLength, 1)){
			// The loop stops at the first code whose prefix matches, so with codes "ab" and "ac"
			// typing "ac" always grows along "ab" first and is then cut back to its last
			// character.
			heldString += thisKey;
		
			//If this heldString is this string, perform the on detect action, and nullify heldString.
			if (heldString == thisCode.cheatCode){
				//activate or deactivate or toggle the designated object
				if (thisCode.cheatAction == cheatAction.Activate) thisCode.objectToTrigger.SetActive (true);
				else if (thisCode.cheatAction == cheatAction.Deactivate) thisCode.objectToTrigger.SetActive (false);
				else thisCode.objectToTrigger.SetActive (!thisCode.objectToTrigger.activeSelf);
				// Clearing after a full match means codes do not overlap: for "aa", typing "aaa"
				// fires once and leaves "a" held.
				heldString = "";
			}
			keyAccepted = true;
			break;
		}
	}

	//If nothing detected reset heldString.
	if (!keyAccepted){
		//If the heldString is longer than one, start again from the pressed key.
		if (heldString.Length > 1) heldString = thisKey;
	
		//Otherwise, just call with the pressed key.
		else if (heldString.Length > 0) heldString = thisKey;
		
		//If the heldString is empty, blank it.
		else heldString = "";
	}
}

}
