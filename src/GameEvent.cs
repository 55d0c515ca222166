/*
 * Static event hub: FireGameEvent passes a parameter and optional content to every subscriber and
 * does nothing when there are none. SetGameState records the state and then tells
 * UIStateController to refresh.
 */
using UnityEngine;

public class GameEvent
{
	public delegate void GameEventHandler(GameEventParameter parameter, object content = null);
	
	public static event GameEventHandler OnEventCall;

	public static GameStateID CurrentGameState;
	public static void FireGameEvent(GameEventParameter eventParameter, object content=null)
	{
		if(OnEventCall != null)
			OnEventCall(eventParameter, content);
	}

	public static void SetGameState(GameStateID stateID){
		CurrentGameState = stateID;
		UIStateController.Instance.OnGameStateChanged();
	}

	public static void Subscribe(GameEventHandler method){
		OnEventCall += method;
	}

	public static void UnSubscribe(GameEventHandler method){
		OnEventCall -= method;
	}

	
}
