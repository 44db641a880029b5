/*
 * Groups the UI references for a purchasable item button; SetLocked shows or hides the lock
 * overlay when one is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class NamedCostButton : MonoBehaviour
{
    public Button button;

    public Text nameText;

    public GameObject costObject;

    public Text previewCostText;

    public Text costText;

    public GameObject lockObject;

    public PaymentButton paymentButton;

    public void SetLocked(bool value)
    {
        if (lockObject)
        {
            lockObject.SetActive(value);
        }
    }
}
