/*
 * Holds the tutorial panel's image, localized text and button for TutorialQuest to fill in.
 */
using UnityEngine;


using UnityEngine.UI;

using OG.Locale;

public class TutorialInfoHolder : MonoBehaviour
{
    public Image image;

    public LocalizedText localizedText;

    public Button button;
}
