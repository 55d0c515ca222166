/*
 * Feeds touch-keyboard text into an input field. Open marks the field, the next Update opens the
 * keyboard once where it is supported, and the text is copied while the keyboard is active. Both
 * flags are cleared when the keyboard is done.
 */
using UnityEngine;
using UnityEngine.UI;
public class MobileInputController : MonoBehaviour {
	TouchScreenKeyboard keyboard;
	bool IsOpen;
	bool inUse;
	InputField currentField;

	public void Open(InputField field)
	{
		IsOpen = true;
		currentField = field;
	}
	
	// Update is called once per frame
	public void Update () {
		if(TouchScreenKeyboard.isSupported && IsOpen && !inUse)
		{
			keyboard = TouchScreenKeyboard.Open(string.Empty,TouchScreenKeyboardType.Default,false,false,false);
			inUse = true;
		}
		if(IsOpen && inUse && keyboard.active){
			currentField.text = keyboard.text;
		}

		else if(IsOpen && inUse && keyboard.done)
		{
			IsOpen = false;
			inUse = false;
		}
	}
}
