/*
 * Turns two steering values set from outside into one smoothed steering input, updated each frame
 * and read back through GetInput.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using EVP;

public class ArrowsInput : MonoBehaviour
{
    public float steeringSpeed = 1f;

    private float input = 0f;

    public float RightSteering
    {
        get;
        set;
    }

    public float LeftSteering
    {
        get;
        set;
    }

    void Update ()
    {
        float steer = RightSteering - LeftSteering;

        // Lerp clamps steeringSpeed to 0..1, so the default of 1 gives steer directly. For
        // example, right 1 and left 0.5 give 0.5.
        input = Mathf.Lerp(input, steer, steeringSpeed);
    }

    public float GetInput()
    {
        return input;
    }
}
