/*
 * Holds the garage dialog's background image, available and buy panels, status labels, save and
 * clear buttons, and its free and occupied colours.
 */
using UnityEngine;
using UnityEngine.UI;

public class GarageDialogHolder : MonoBehaviour
{
    [Space]
    public Image backgroundImage;

    [Space]
    public GameObject availableUI;
    public GameObject buyUI;

    [Space]
    public Text occupiedLabel;
    public Text freeLabel;

    public Button saveButton;
    public Button clearButton;

    public Color freeColor = Color.green;
    public Color occupiedColor = Color.red;
}
