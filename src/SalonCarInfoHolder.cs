/*
 * Holds references to the car info panel's widgets and exposes public methods that raise buy and
 * skip events. SalonCarController subscribes to these events in OnEnter and removes its handlers
 * in OnExit. Each method does nothing when no handler is attached.
 */
using UnityEngine;
using UnityEngine.UI;

public class SalonCarInfoHolder : MonoBehaviour
{
    public GameObject costUI;
    public GameObject waitUI;
    public GameObject deliveredUI;

    [Space(10)]
    public Text nameText;
    public Image previewImage;
    public Text carCostText;
    public Text garageCostText;
    public Text totalCostText;
    public Text waitTimer;    
    public Button closeButton;

    public PaymentButton paymentButton;

    public delegate void VoidDelegate();

    public event VoidDelegate onBuyButtonClick;
    public event VoidDelegate onSkipButtonClick;


    public void OnBuyButtonClick()
    {
        if (onBuyButtonClick != null)
            onBuyButtonClick();
    }    

    public void OnSkipButtonClick()
    {
        if (onSkipButtonClick != null)
            onSkipButtonClick();
    }
}
