/*
 * Adds fading brake and reverse lights on top of the base visuals update, plus a switch that
 * activates or deactivates the saloonObjects.
 */
using UnityEngine;
using EVP;

namespace EVP
{
/// <summary>
/// Extends the vehicle visuals with brake and reverse light animation and interior visibility.
/// </summary>

public class VehicleVisualsExt : VehicleVisuals
{
    public float intensityChangeSpeed = 30f;
    public float lightIntensity = 8f;
    
    [Header("Rear lights")]
    public Light[] stopLights = new Light[0];
    public Light[] backLights = new Light[0];

    [Header("Blinkers")]
    public Light[] leftBlunkers = new Light[0];
    public Light[] rightBlunkers = new Light[0];

    [Header("Saloon")]
    public GameObject[] saloonObjects = new GameObject[0];

    void Awake()
    {

    }

    protected override void Update()
    {
        base.Update();

        // Stop lights follow any brake input; back lights follow negative throttle, which the
        // input code sends for reverse.
        bool toStop = m_vehicle.brakeInput > 0f;
        bool toGo = m_vehicle.throttleInput < 0f;
        foreach (Light light in stopLights)
        {
            // Each light closes a share of the gap per frame: at the default 30 and 60 fps it
            // moves halfway, and at factors of 1 or more it snaps to the target.
            light.intensity = Mathf.Lerp(light.intensity, toStop ? lightIntensity : 0f, Time.deltaTime * intensityChangeSpeed);
        }

        foreach (Light light in backLights)
        {
            light.intensity = Mathf.Lerp(light.intensity, toGo ? lightIntensity : 0f, Time.deltaTime * intensityChangeSpeed);
        }

    }

    public void SetSaloonVisible(bool value)
    {
        foreach (var saloonObject in saloonObjects)
        {
            saloonObject.SetActive(value);
        }
    }

}
}
