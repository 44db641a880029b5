/*
 * Holds the image, timer text and button of one pending car entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class PendingCarInfoHolder : MonoBehaviour
{
    public Image image;

    public Text timerText;

    public Button button;
}
