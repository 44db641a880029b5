/*
 * Shows a tutorial only once per prefs_tag. On enable, if the flag is set and showImmediate is
 * off, the object deactivates itself; otherwise it sets the flag and fires onShowEvent.
 */
using UnityEngine;
using UnityEngine.Events;


public class TutorialShower : MonoBehaviour
{
    public bool showImmediate = false;

    [Space]
    public UnityEvent onShowEvent;
    public UnityEvent onHideEvent;

    public string prefs_tag = "pref_tag";

    private void OnEnable()
    {
        if (ExtendedPrefs.GetBool(prefs_tag, false) && !showImmediate)
        {
            gameObject.SetActive(false);
        }
        else
        {
            ExtendedPrefs.SetBool(prefs_tag, true);
            onShowEvent.Invoke();
        }
    }

    /// <summary>
    /// This also runs when OnEnable deactivates the object, so onHideEvent fires even for a skipped
    /// tutorial.
    /// </summary>
    private void OnDisable()
    {
        onHideEvent.Invoke();
    }
}
