/*
 * Switches every active Light between soft shadows and none using the stored "Shadows" flag. Start
 * applies the flag (true when absent) and sets the toggle, and each toggle change applies and
 * saves the new value. Lights inactive at that moment are left unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleShadows : MonoBehaviour
{
    public Toggle toggle;

    [Space]
    public Light sun;

    public void OnTggleStateChanged(bool value)
    {
        Light[] lights = FindObjectsOfType<Light>();

        foreach (Light light in lights)
        {
            light.shadows = value ? LightShadows.Soft : LightShadows.None;
        }

        ExtendedPrefs.SetBool(Constants.SHADOWS_PREF, value);
    }

    private void Start()
    {
        bool isShadowsEnabled = ExtendedPrefs.GetBool(Constants.SHADOWS_PREF, true);
        toggle.isOn = isShadowsEnabled;

        Light[] lights = FindObjectsOfType<Light>();

        foreach (Light light in lights)
        {
            light.shadows = isShadowsEnabled ? LightShadows.Soft : LightShadows.None;
        }
    }
}
