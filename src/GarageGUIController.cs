/*
 * Toggles the garage's UI elements for car and part purchase states and writes price, money and
 * message texts, holding no game logic beyond showing and hiding what it is given.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class GarageGUIController : MonoBehaviour
{
    public GameObject selectBtn;
    public GameObject selectLbl;
    public GameObject priceLbl;
    public GameObject buyBtn;
    public GameObject lockIcon;
    public GameObject dialogBuying;
    public GameObject dialogBuyingPart;
    public GameObject dialogNoMoney;
    public GameObject dialogFreeCoins;
    public GameObject dialogShowVideo;
    public GameObject dialogTimeRemain;
    public GameObject dialogNoConnection;
    public GameObject dialogNoVideo;
    public GameObject partPriceLbl;
    public GameObject partBuyBtn;
    public GameObject partInstalledLbl;
    public Text message;
    public Text moneyTxt;
    private string prefacePrice = "price : ";
    private Color tmpColor;
    private bool colorChanged;
    /// <summary>
    /// Locked cars show price, buy button and lock icon, unlocked ones only the select button; the
    /// selected label stays hidden until CarSelected runs.
    /// </summary>
    public void CarLocked(bool locked) {
        this.selectBtn.SetActive(!locked);
        this.selectLbl.SetActive(false);
        this.priceLbl.SetActive(locked);
        this.buyBtn.SetActive(locked);
        this.lockIcon.SetActive(locked);
    }
    public void SetPrice(int price) {
        this.priceLbl.GetComponent<Text>().text = prefacePrice+price;
    }
    public void CarSelected(bool selected) {
        this.selectBtn.SetActive(!selected);
        this.selectLbl.SetActive(selected);
    }
    public void ShowDialogNoVideo() {
        this.dialogNoVideo.SetActive(true);
    }
    public void ShowDialogFreeCoins() {
        this.dialogFreeCoins.SetActive(true);
    }
    public void ShowMoney(string message) {
        this.moneyTxt.text = message;
    }
    public void ShowMoney(string message, Color clr) {
        this.moneyTxt.text = message;
        StartCoroutine("ChangeColor", clr);
    }
    /// <summary>
    /// colorChanged stops a second flash from saving the flash color as the original, so the text
    /// returns to its real color one second after the last flash starts.
    /// </summary>
    private IEnumerator ChangeColor(Color clr) {
        if (!this.colorChanged)
            this.tmpColor = this.moneyTxt.color;
        this.colorChanged = true;
        this.moneyTxt.color = clr;
        yield return new WaitForSeconds(1);
        this.moneyTxt.color = this.tmpColor;
        this.colorChanged = false;
    }
    public void DisabledAll() {
        this.selectBtn.SetActive(false);
        this.selectLbl.SetActive(false);
        this.priceLbl.SetActive(false);
        this.buyBtn.SetActive(false);
        this.lockIcon.SetActive(false);
    }
    /// <summary>
    /// Shows price and buy button for a part not yet installed; ShowInstalled switches to the
    /// opposite state.
    /// </summary>
    public void ShowPartPrice(string price) {
        this.partPriceLbl.SetActive(true);
        this.partPriceLbl.GetComponent<Text>().text = prefacePrice+price;
        this.partBuyBtn.SetActive(true);
        this.partInstalledLbl.SetActive(false);
    }
    public void ShowInstalled() {
        this.partPriceLbl.SetActive(false);
        this.partBuyBtn.SetActive(false);
        this.partInstalledLbl.SetActive(true);
    }
    public void ShowMessage(string msg) {
        this.message.text = msg;
    }
}
