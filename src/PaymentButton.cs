/*
 * On click, asks the assigned PlayerMoney for cost and fires success or fail according to the
 * result; with no PlayerMoney set, it does nothing. ACTUALLY calls GetMoney and TRY calls
 * TryToGetMoney, and PlayerMoney decides what each one does to the balance.
 */
using UnityEngine;

public class PaymentButton : MonoBehaviour
{
    public enum ActionType
    {
        ACTUALLY,
        TRY
    }

    public ActionType actionType;

    [Space] public int cost = 100;

    public PlayerMoney money;

    [Space] public UnityEngine.Events.UnityEvent success, fail;

    public void OnClick()
    {
        if (money)
        {
            switch (actionType)
            {
                case ActionType.ACTUALLY:
                    if (money.GetMoney(cost))
                    {
                        success.Invoke();
                    }
                    else
                    {
                        fail.Invoke();
                    }
                    break;
                case ActionType.TRY:
                    if (money.TryToGetMoney(cost))
                    {
                        success.Invoke();
                    }
                    else
                    {
                        fail.Invoke();
                    }
                    break;
            }
        }
    }
}
