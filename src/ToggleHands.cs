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
        bool isHandsVisible = ExtendedPrefs.GetBool(Constants.HANDS_PREF, true);
        toggle.isOn = isHandsVisible;
    }

    public void OnTggleStateChanged(bool value)
    {
        ExtendedPrefs.SetBool(Constants.HANDS_PREF, value);

        if (OnHandsVisibilityChanged != null)
        {
            OnHandsVisibilityChanged(value);
        }
    }

    public static bool IsHandsVisible()
    {
        return ExtendedPrefs.GetBool(Constants.HANDS_PREF, true);
    }
}
