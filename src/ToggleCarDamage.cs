/*
 * Shows the saved car-damage setting on a UI toggle and, when OK is pressed, stores it in
 * PlayerPrefs as 1 or 0 and applies it to the main controller.
 */
using UnityEngine;

public class ToggleCarDamage : MonoBehaviour
{
    private int carDamageInt;

    public GameObject toggleCarDamage;

    public bool CarDamage { get; set; }

    void Awake()
    {
        LoadSetting();
    }

    public void OnBtnOk()
    {
        SaveSetting();

        GameObject.FindGameObjectWithTag(Constants.MAIN_TAG).GetComponent<GameController3>().SetCarDamage(CarDamage);
    }

    private void LoadSetting()
    {
        // With no saved value, damage is off.
        carDamageInt = PlayerPrefs.GetInt(Constants.CAR_DAMAGE_PREF, 0);
        CarDamage = (carDamageInt == 1) ? true : false;

        toggleCarDamage.GetComponent<UnityEngine.UI.Toggle>().isOn = CarDamage;
    }

    private void SaveSetting()
    {
        carDamageInt = (CarDamage) ? 1 : 0;
        PlayerPrefs.SetInt(Constants.CAR_DAMAGE_PREF, carDamageInt);
    }
}
