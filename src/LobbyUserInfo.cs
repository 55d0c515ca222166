/*
 * Shows a lobby user's name and a colored status label, mapping state codes 0, 1 and 2 to Online,
 * Offline and Playing.
 */
using UnityEngine;
using UnityEngine.UI;

public class LobbyUserInfo : MonoBehaviour {
	public Text p_name;
	public Text state;
	public int currentState;
	public void SetUserInfo(string _name,int _state)
	{
		p_name.text = _name;
		currentState = _state;
		// Codes other than 0, 1 or 2 still set currentState but leave the label's earlier text in
		// place.
		switch (_state) {
		case 0:
			state.text = "<color=#00FF21FF>Online</color>";
			break;
		case 1:
			state.text = "<color=#FF0000FF>Offline</color>";
			break;
		case 2:
			state.text = "<color=#C600FFFF>Playing</color>";
			break;
		}

	}

	/// <summary>
	/// Changes only the status, so the name label keeps what SetUserInfo last wrote.
	/// </summary>
	public void SetNewState(int _state)
	{
		currentState = _state;
		switch (_state) {
		case 0:
			state.text = "<color=#00FF21FF>Online</color>";
			break;
		case 1:
			state.text = "<color=#FF0000FF>Offline</color>";
			break;
		case 2:
			state.text = "<color=#C600FFFF>Playing</color>";
			break;
		}
	}
}
