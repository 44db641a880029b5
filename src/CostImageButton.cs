/*
 * Holds references to a PaymentButton, a cost label and an image.
 */
using UnityEngine;
using UnityEngine.UI;

public class CostImageButton : MonoBehaviour
{
    public PaymentButton paymentButton;
    public Text costText;
    public Image image;
}
