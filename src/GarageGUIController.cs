using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class GarageGUIController : MonoBehaviour
{
    public UnityEngine.GameObject selectBtn;
    public UnityEngine.GameObject selectLbl;
    public UnityEngine.GameObject priceLbl;
    public UnityEngine.GameObject buyBtn;
    public UnityEngine.GameObject lockIcon;
    public UnityEngine.GameObject dialogBuying;
    public UnityEngine.GameObject dialogBuyingPart;
    public UnityEngine.GameObject dialogNoMoney;
    public UnityEngine.GameObject dialogFreeCoins;
    public UnityEngine.GameObject dialogShowVideo;
    public UnityEngine.GameObject dialogTimeRemain;
    public UnityEngine.GameObject dialogNoConnection;
    public UnityEngine.GameObject dialogNoVideo;
    public UnityEngine.GameObject partPriceLbl;
    public UnityEngine.GameObject partBuyBtn;
    public UnityEngine.GameObject partInstalledLbl;
    public UnityEngine.UI.Text message;
    public UnityEngine.UI.Text moneyTxt;
    private string prefacePrice = "price : ";
    private UnityEngine.Color tmpColor;
    private bool colorChanged;
    public GarageGUIController() {
    }
    public void CarLocked(bool locked) {
        this.selectBtn.SetActive(!locked);
        this.selectLbl.SetActive(false);
        this.priceLbl.SetActive(locked);
        this.buyBtn.SetActive(locked);
        this.lockIcon.SetActive(locked);
    }
    public void SetPrice(int price) {
        this.priceLbl.GetComponent<UnityEngine.UI.Text>().text = prefacePrice+price;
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
    public void ShowMoney(string message, UnityEngine.Color clr) {
        this.moneyTxt.text = message;
        base.StartCoroutine("ChangeColor", clr);
    }
    private System.Collections.IEnumerator ChangeColor(UnityEngine.Color clr) {
        if (!this.colorChanged)
            this.tmpColor = this.moneyTxt.color;
        this.colorChanged = true;
        this.moneyTxt.color = clr;
        yield return new UnityEngine.WaitForSeconds(1);
        this.moneyTxt.color = this.tmpColor;
        this.colorChanged = false;
        yield break;
    }
    public void DisabledAll() {
        this.selectBtn.SetActive(false);
        this.selectLbl.SetActive(false);
        this.priceLbl.SetActive(false);
        this.buyBtn.SetActive(false);
        this.lockIcon.SetActive(false);
    }
    public void ShowPartPrice(string price) {
        this.partPriceLbl.SetActive(true);
        this.partPriceLbl.GetComponent<UnityEngine.UI.Text>().text = prefacePrice+price;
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
