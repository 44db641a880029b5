using System;
using UnityEngine;
using EVP;

namespace EVP
{
public class VehicleStandartInputExt : VehicleStandardInput
{

    [Space]
    public float steeringSpeed = 5;
    public float accelerationSpeed = 10;

    /// <summary>
    /// Updated every physics step. Handles the input methods and sends the input data to the target vehicle controller.
    /// </summary>
    protected override void FixedUpdate()
    {
        if (target == null)
            return;
        // Steer
        float steerInput = Mathf.Clamp(Input.GetAxis(steerAxis), -1f, 1f);
        // Handbrake
        float handbrakeInput = Mathf.Clamp01(Input.GetAxis(handbrakeAxis));

        // Get Throttle and Brakes
        float throttleInput = 0f;
        float brakeInput = 0f;
        if (throttleAndBrakeInput == ThrottleAndBrakeInput.SeparateAxes)
        {
            throttleInput = Mathf.Clamp01(Input.GetAxis(throttleAxis));
            brakeInput = Mathf.Clamp01(Input.GetAxis(brakeAxis));
        }
        else
        {
            throttleInput = Mathf.Clamp01(Input.GetAxis(throttleAndBrakeAxis));
            brakeInput = Mathf.Clamp01(-Input.GetAxis(throttleAndBrakeAxis));
        }

        // Continuous Forward and Reverse:
        // Automatically shift between Fordward and Reverse without the need to break to zero before.
        // Single pedal driving is possible (similar to BeamNG.drive)
        float finalThrottle = 0f;
        float finalBrakes = 0f;
        if (continuousForwardAndReverse)
        {
            float keepDirectionMinSpeed = 0.1f;
            float breakingMinBrakeValue = 0.1f;
            if (target.speed > keepDirectionMinSpeed)
            {
                // forward
                finalThrottle = throttleInput;
                finalBrakes = brakeInput;
            }
            else if (brakeInput > breakingMinBrakeValue)
            {
                // backwards
                finalThrottle = -brakeInput;
                finalBrakes = 0;
            }
            else if (throttleInput > breakingMinBrakeValue)
            {
                if (target.speed < -keepDirectionMinSpeed)
                {
                    finalThrottle = 0;
                    finalBrakes = throttleInput;
                }
                else
                {
                    // forward
                    finalThrottle = throttleInput;
                    finalBrakes = 0;
                }
            }
        }
        else
        {
            bool isHoldingControl = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
            if (isHoldingControl == false)
            {
                // normal, no reverse unless a control key is held
                finalThrottle = throttleInput;
                finalBrakes = brakeInput;
            }
            else
            {
                // reverse
                finalThrottle = -brakeInput;
                finalBrakes = 0;
            }
        }

        target.steerInput = Mathf.Lerp(target.steerInput, steerInput, Time.deltaTime * steeringSpeed);
        if (finalThrottle != 0 && !ThrottleBlocked)
        {
            target.throttleInput = Mathf.Lerp(target.throttleInput, finalThrottle, Time.deltaTime * accelerationSpeed);
        }
        else
        {
            target.throttleInput = ThrottleBlocked ? 0f : finalThrottle;
        }
        target.brakeInput = finalBrakes;
        target.handbrakeInput = handbrakeInput;

        if (m_doReset)
        {
            target.ResetVehicle();
            m_doReset = false;
        }
    }


}
}
