/*
 * Holds the UI references for one colour button and the colour state it stands for, and can show
 * or hide its lock overlay.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorButton : MonoBehaviour {

    public Button button;
    public Image image;
    public GameObject lockObject;
    public Text timeText;
    public Text costText;
    public PaymentButton paymentButton;
    
    public AvailableColors.ColorState colorEntity { get; set; }

    public void SetLocked(bool value) {
        if (lockObject)
            lockObject.SetActive(value);
    }
}
