/*
 * Keeps the player's money in PlayerPrefs and shows every change on an optional text label and an
 * optional popup, both of which may be left unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerMoney : MonoBehaviour
{
    const string MONEY_PREF = "money";

    public Text moneyText;
    public MoneyPopupHolder popup;

    public int Money
    {
        get { return PlayerPrefs.GetInt(MONEY_PREF, 0); }
        private set { PlayerPrefs.SetInt(MONEY_PREF, value); }
    }

    void OnEnable()
    {
        UpdateText();
    }

    public void AddMoney(int sum)
    {
        Change(sum);
    }

    public bool TryToGetMoney(int sum)
    {
        // Only checks whether the balance covers the sum and deducts nothing; GetMoney both checks
        // and deducts.
        return sum <= Money;
    }

    public bool GetMoney(int sum)
    {
        if (!TryToGetMoney(sum))
        {
            return false;
        }
        Change(-sum);
        return true;
    }

    void Change(int diff)
    {
        Money += diff;
        Debug.Log("Money: " + diff + " = " + Money);
        UpdateText();
        if (popup)
        {
            // A spend reaches the popup as a negative amount, for example -50.
            popup.ShowPopup(diff);
        }
    }

    void UpdateText()
    {
        if (moneyText)
        {
            moneyText.text = Money.ToString();
        }
    }
}
