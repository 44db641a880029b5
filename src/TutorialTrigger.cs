/*
 * Keeps a tutorial trigger active only while its tutorial is unseen. OnTutorialViewed stores the
 * seen flag under tutorialPrefsTag.
 */
using UnityEngine;
using UnityEngine.Events;

public class TutorialTrigger : MonoBehaviour
{
    private const string DEFAULT_TAG = "tutorial_tag";

    public bool showImmediate = false;

    public string tutorialPrefsTag = DEFAULT_TAG;

    private void OnEnable()
    {
        // A tag left at its default always deactivates the trigger, even when showImmediate is
        // set.
        if (tutorialPrefsTag.Equals(DEFAULT_TAG))
        {
            gameObject.SetActive(false);
        }

        if (ExtendedPrefs.GetBool(tutorialPrefsTag, false) && !showImmediate)
        {
            gameObject.SetActive(false);
        }
    }

    public void OnTutorialViewed()
    {
        ExtendedPrefs.SetBool(tutorialPrefsTag, true);
    }
}
