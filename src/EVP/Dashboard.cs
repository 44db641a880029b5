/*
 * After each frame's updates, rotates the rev-counter needle in proportion to engine rpm over
 * maximum rpm, and the speedometer needle in proportion to speed over maximum forward speed. It
 * also writes both readings into optional Text fields. A device is skipped when its transform or
 * source component is missing.
 */
using UnityEngine;

using UnityEngine.UI;



namespace EVP {

	[RequireComponent(typeof(VehicleController))]
	[RequireComponent(typeof(VehicleAudioExt))]

	public class Dashboard : MonoBehaviour {

		public DeviceConfig tahometer;

		public DeviceConfig speedometer;

		public DeviceConfig barometer;



		[Range (0.0f, 20.0f)]

		public float speedMultiplier = 1.0f;



		private VehicleController vehicleController;

		private VehicleAudioExt vehicleAudio;



		void Start() {

			vehicleController = GetComponent<VehicleController> ();

			vehicleAudio = GetComponent<VehicleAudioExt> ();

		}



		void LateUpdate() {

			if (tahometer.transform && vehicleAudio) {

				// Abs keeps the fraction non-negative, and Lerp clamps it at 1. With a 0 to 180
				// range, 3000 of 6000 rpm gives 90 degrees.
				float value = Mathf.Abs (vehicleAudio.EngineRpm / vehicleAudio.engine.engineMaxRpm);

				float angle = Mathf.Lerp (tahometer.minAngle, tahometer.maxAngle, 

					value);

				// The negated angle turns the needle clockwise as the value rises.
				tahometer.transform.localRotation = Quaternion.Euler (

					0, 0, -angle);



				if (tahometer.uiPresentation)
					tahometer.uiPresentation.text = string.Format("{0} rpm", 
						vehicleAudio.EngineRpm);

			}



			if (speedometer.transform && vehicleController) {

				// Abs makes reverse speed move the needle like forward speed.
				float value = Mathf.Abs (vehicleController.speed / 
					vehicleController.maxSpeedForward);

				float angle = Mathf.Lerp (speedometer.minAngle, speedometer.maxAngle, 

					value);

				speedometer.transform.localRotation = Quaternion.Euler (

					0, 0, -angle);



				// speedMultiplier scales only the shown number. A speed of 20 with a multiplier of
				// 3.6 shows 72, and the int cast drops any fraction.
				if (speedometer.uiPresentation)
					speedometer.uiPresentation.text = 
						Mathf.Abs ((int)(vehicleController.speed * 
							speedMultiplier)).ToString ();

			}

		}



		[System.Serializable]

		public class DeviceConfig {
			public Transform transform;
			public Text uiPresentation;

			/// <summary>
			/// These are the needle angles at zero and at full scale.
			/// </summary>
			[Space]

			public float minAngle = 0.0f;
			public float maxAngle = 180.0f;



		}

	}

}
