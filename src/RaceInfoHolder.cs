using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// The race entry panel that the race controllers fill; the start button calls OnStartButtonClick.
public class RaceInfoHolder : MonoBehaviour
{
    public Text raceNameText, costText, lapsText, rateCostText, lockTimerText;
    public Image previewImage;
    public GameObject lapsObject, rateCostObject, startButton, lockedObject;
    public PaymentButton paymentButton;

    public UnityEvent onStartButtonClick;

    public void OnStartButtonClick()
    {
        onStartButtonClick.Invoke();
    }
}
