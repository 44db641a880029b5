/*
 * Copies the throttleBlocked and brakeBlocked flags onto the sibling VehicleStandardInput every
 * physics step, so setting them here blocks or frees the vehicle's throttle and brakes.
 */
using UnityEngine;
using EVP;

[RequireComponent(typeof(VehicleController))]
public class MovementBlocker : MonoBehaviour
{
    private VehicleController vehicleController;

    private VehicleStandardInput input;

    public bool throttleBlocked { get; set; }

    public bool brakeBlocked { get; set; }

    void OnEnable()
    {
        input = GetComponent<VehicleStandardInput>();
        vehicleController = GetComponent<VehicleController>();
    }

    void FixedUpdate()
    {
        input.ThrottleBlocked = throttleBlocked;
        input.BrakesBlocked = brakeBlocked;
    }
}
