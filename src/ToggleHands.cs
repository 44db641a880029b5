/*
 * Keeps the hands-visibility setting. Start copies the stored "HandsVisible" flag (true when
 * absent) into the toggle, and toggle changes save the flag and raise the static
 * OnHandsVisibilityChanged event. IsHandsVisible lets other code read the flag without an
 * instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleHands : MonoBehaviour
{
    public Toggle toggle;

    public delegate void HandsVisibilityDelegate(bool isVisible);

    public static event HandsVisibilityDelegate OnHandsVisibilityChanged;

    private void Start()
    {
        bool isShadowsDiabled = ExtendedPrefs.GetBool("HandsVisible", true);
        toggle.isOn = isShadowsDiabled;
    }

    public void OnTggleStateChanged(bool value)
    {
        ExtendedPrefs.SetBool("HandsVisible", value);

        if (OnHandsVisibilityChanged != null)
        {
            OnHandsVisibilityChanged(value);
        }
    }

    public static bool IsHandsVisible()
    {
        return ExtendedPrefs.GetBool("HandsVisible", true);
    }
}
