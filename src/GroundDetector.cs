/*
 * Judges each form that reaches the ground. A form whose Point is still showing counts as a wasted
 * point, and hitting one when two are already wasted fires GameOver. Every other hit fires Ground
 * with the form's ID so its Form resets. After GameOver, collisions stop counting until Playing or
 * GameStarted.
 */
using UnityEngine;

public class GroundDetector : MonoBehaviour {
    bool IgnoreCollision;

    public void Start()
    {
        GameEvent.Subscribe(OnEventRaised);
    }

    void OnDestroy()
    {
        GameEvent.UnSubscribe(OnEventRaised);
    }
    public void OnTriggerEnter2D(Collider2D collider){
        // In Basic mode the FXController sits on the colliding object itself; in other modes it
        // sits on the collider's parent.
        if (GameManager.CurrentManager.CurrentMode == GameLevel.Basic)
        {
            if (collider.gameObject.GetComponent<FXController>().isPointEnabled &&
                GameManager.CurrentManager.wastedPoints >= 2
                && !IgnoreCollision)
            {
                GameEvent.FireGameEvent(GameEventParameter.GameOver);
            }
            else if (collider.gameObject.GetComponent<FXController>().isPointEnabled &&
                GameManager.CurrentManager.wastedPoints <= 2
                && !IgnoreCollision)
            {
                // The first branch takes every count of 2 or more, so this one runs only for 0 or
                // 1; with 1 wasted this raises it to 2, and the next missed point ends the game.
                IFormData formData = collider.GetComponent<FXController>();
                GameEvent.FireGameEvent(GameEventParameter.Ground, formData.formID);
                GameManager.CurrentManager.wastedPoints += 1;
                GameManager.CurrentManager.UpdateWastedPoints();
            }
            else
            {
                // Forms whose Point is gone, and every form while IgnoreCollision is set, still
                // fire Ground so they return to their spawn point.
                IFormData formData = collider.GetComponent<FXController>();
                GameEvent.FireGameEvent(GameEventParameter.Ground, formData.formID);
            }
        }
        else
        {
            if (collider.transform.parent.GetComponent<FXController>().isPointEnabled &&
              GameManager.CurrentManager.wastedPoints >= 2
              && !IgnoreCollision)
            {
                GameEvent.FireGameEvent(GameEventParameter.GameOver);
            }
            else if (collider.transform.parent.GetComponent<FXController>().isPointEnabled &&
                GameManager.CurrentManager.wastedPoints <= 2
                && !IgnoreCollision)
            {
                IFormData formData = collider.transform.parent.GetComponent<FXController>();
                GameEvent.FireGameEvent(GameEventParameter.Ground, formData.formID);
                GameManager.CurrentManager.wastedPoints += 1;
                GameManager.CurrentManager.UpdateWastedPoints();
            }
            else
            {
                IFormData formData = collider.transform.parent.GetComponent<FXController>();
                GameEvent.FireGameEvent(GameEventParameter.Ground, formData.formID);
            }
        }
		
	}

	public void OnEventRaised(GameEventParameter parameter, object content){
		if(parameter == GameEventParameter.GameOver)
		{
			IgnoreCollision = true;
		}

		else if(parameter == GameEventParameter.Playing)
		{
			IgnoreCollision = false;
		}
		else if(parameter == GameEventParameter.GameStarted)
		{
			IgnoreCollision = false;
		}
	}
}
