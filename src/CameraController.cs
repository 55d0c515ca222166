/*
 * Singleton that shakes the view camera: a shake call sets the strength and a timer, and Update
 * moves the camera by random x and y offsets until the timer runs out, then puts it back at (0, 0,
 * -10).
 */
using UnityEngine;

public class CameraController : MonoBehaviour {
	public static CameraController Instance;
	public float shakeTimeExecution;
	public float shakeFactor;
	bool isShaking;

	public Camera ViewCamera;
	float currentTime;

	Vector3 cameraPosition;

	void Awake(){
		Instance = this;
	}

	void Update () {
		if(isShaking && currentTime > 0){
			float shakeX = Random.value * shakeFactor;
			float shakeY = Random.value * shakeFactor;

			cameraPosition.x = shakeX;
			cameraPosition.y = shakeY;
			cameraPosition.z = -10;

			ViewCamera.transform.position = cameraPosition;
			// The timer drains four times faster than real time, so a shakeTimeExecution of 2 ends
			// the shake after 0.5 seconds.
			currentTime -= Time.deltaTime * 4;

		}

		else if(isShaking && currentTime <= 0){
			isShaking = false;
			cameraPosition.x = 0;
			cameraPosition.y = 0;
			cameraPosition.z = -10;

			ViewCamera.transform.position = cameraPosition;
		}
	}

	public void ShakeCamera(){
		shakeFactor = 0.15f;
		currentTime = shakeTimeExecution;
		isShaking = true;
	}

	public void ShakeGameOver(){
		shakeFactor = 0.35f;
		currentTime = shakeTimeExecution;
		isShaking = true;
	}
}
