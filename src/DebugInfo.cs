/*
 * Writes the steering wheel's input value, angle and pressed state to a UI text on every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugInfo : MonoBehaviour
{
	public Text debugText;

	public SteeringWheel steeringWheelController;

	void Update()
	{
		debugText.text =
			"Input value: "
			+ steeringWheelController.GetInput()
			+ " Angle value: "
			+ steeringWheelController.GetAngle()
			+ " Pressed: "
			+ steeringWheelController.isPressed();
	}
}
