using UnityEngine;

public class OutOfScreenDetector : MonoBehaviour {
	

	public void OnBecameInvisible(){
		IFormData fromData = transform.parent.GetComponent<FXController>();
		GameEvent.FireGameEvent(GameEventParameter.Ground,fromData.formID);
	}
}
