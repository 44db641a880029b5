/*
 * Grants in-app purchase rewards. OnPurchaseComplete compares the product's store-specific id with
 * every configured RewardProduct, adds the reward money of each match and applies its optional
 * action, such as turning ads off.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class IAPController : MonoBehaviour
{
    public PlayerMoney money;

    [Space]
    public RewardProduct[] products = new RewardProduct[0];

    public void OnPurchaseComplete (Product p)
    {
        foreach (RewardProduct i in products)
        {
            // The loop never breaks, so duplicate ids in products each grant their reward.
            if (i.id.Equals(p.definition.storeSpecificId))
            {
                if (money)
                {
                    money.AddMoney(i.reward);
                }

                switch (i.action)
                {
                    case OptionalAction.DISABLE_AD:
                        {
                            AdsManager.AdsEnabled = false;
                            break;
                        }
                }
            }
            else
            {
                continue;
            }
        }
    }

    /// <summary>
    /// Inspector-editable entry pairing a store product id with a money reward and a follow-up
    /// action.
    /// </summary>
    [System.Serializable]
    public class RewardProduct
    {
        public string id;
        public int reward;

        public OptionalAction action;
    }

    public enum OptionalAction
    {
        NONE = 0,
        DISABLE_AD = 1
    }
}
