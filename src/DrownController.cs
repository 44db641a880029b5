/*
 * While a collider on a layer in collisionMask stays inside this trigger, SmoothDamp pulls the
 * colour-correction saturation and Time.timeScale toward zero, and audio volume follows the time
 * scale. Once the time scale drops below timeTreshold, everything freezes, audio pauses and the
 * restart GUI replaces the wasted GUI. Entering the trigger shows the wasted GUI and switches the
 * camera to a set mode. Exiting restores the earlier camera mode, the saturation captured in
 * OnEnable, normal time and audio, and hides both GUIs.
 */
using UnityEngine;

using UnityStandardAssets.ImageEffects;



public class DrownController : MonoBehaviour {



	public EVP.VehicleCameraController cameraController;

	/// <summary>
	/// Camera mode passed to SetCameraMode when the trigger is entered.
	/// </summary>
	public int cameraModeIndex;



	[Space]

	public ColorCorrectionCurves colorCorrection;

	/// <summary>
	/// Smooth time shared by both SmoothDamp calls, so the fade to grey and the slow-down run at
	/// the same pace.
	/// </summary>
	public float time = 5.0f;

	/// <summary>
	/// SmoothDamp only approaches zero, so below this value (default 0.05) the time scale is
	/// snapped to exactly 0.
	/// </summary>
	public float timeTreshold = 0.05f;



	[Space]

	public GameObject wastedGUI;

	public GameObject restartGui;



	[Space]

	public LayerMask collisionMask;



	private float colorVelocity;

	private float defaultSaturation;

	private float currentSaturation;



	private float timeVelocity;



	/// <summary>
	/// Mode in use on entry, put back by OnTriggerExit.
	/// </summary>
	private int cameraMode;



	void OnTriggerStay(Collider c) {

		if (!Utilities.IsMaskContainsLayer(collisionMask, c.gameObject.layer)) return;



		colorCorrection.saturation = Mathf.SmoothDamp(colorCorrection.saturation, 0f, ref colorVelocity, time);



		Time.timeScale = Mathf.SmoothDamp(Time.timeScale, 0, ref timeVelocity, time);



		if (Time.timeScale < timeTreshold) {

			Time.timeScale = 0.0f;

			colorCorrection.saturation = 0;

			wastedGUI.SetActive(false);

			restartGui.SetActive(true);

			AudioListener.pause = true;

		}



		// A time scale of 0.5 gives half volume, so sound fades as the scene slows.
		AudioListener.volume = Time.timeScale;

	}



	void OnTriggerEnter(Collider c) {

		if (!Utilities.IsMaskContainsLayer(collisionMask, c.gameObject.layer)) return;



		wastedGUI.SetActive (true);



		cameraMode = cameraController.mode;

		cameraController.SetCameraMode (cameraModeIndex);

	}



	void OnTriggerExit(Collider c) {

		if (!Utilities.IsMaskContainsLayer(collisionMask, c.gameObject.layer)) return;



		cameraController.SetCameraMode (cameraMode);



		colorCorrection.saturation = currentSaturation;

		Time.timeScale = 1f;

		AudioListener.volume = Time.timeScale;

		restartGui.SetActive(false);

		wastedGUI.SetActive(false);



		AudioListener.pause = false;

	}



	void OnEnable() {

		defaultSaturation = colorCorrection.saturation;

		// OnTriggerExit restores this value.
		currentSaturation = colorCorrection.saturation;



		wastedGUI.SetActive(false);

		restartGui.SetActive(false);



		AudioListener.volume = Time.timeScale;



		AudioListener.pause = false;

	}

}
