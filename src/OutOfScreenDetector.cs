/*
 * When no camera sees this object, it fires Ground with its parent form's ID.
 */
using UnityEngine;

public class OutOfScreenDetector : MonoBehaviour {
	

	public void OnBecameInvisible(){
		IFormData formData = transform.parent.GetComponent<FXController>();
		GameEvent.FireGameEvent(GameEventParameter.Ground,formData.formID);
	}
}
