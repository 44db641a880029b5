/*
 * Works like the car-damage toggle but for the transmission: it loads the setting into a UI toggle
 * and, on OK, saves it as 1 or 0 and passes it to SetManualTransmission.
 */
using UnityEngine;

public class ToggleTransmission : MonoBehaviour
{
    public GameObject toggleTransmission;

    private int transmissionInt;
    public bool Transmission { get; set; }

    void Awake()
    {
        LoadSetting();
    }

    public void OnBtnOk()
    {
        SaveSetting();

        GameObject.FindGameObjectWithTag(Constants.MAIN_TAG).GetComponent<GameController3>().SetManualTransmission(Transmission);
    }

    private void LoadSetting()
    {
        // Without a saved value the default of 1 makes Transmission true, so OK would pass true to
        // SetManualTransmission.
        transmissionInt = PlayerPrefs.GetInt(Constants.TRANSMISSION_PREF, 1);
        Transmission = (transmissionInt == 1) ? true : false;
        
        toggleTransmission.GetComponent<UnityEngine.UI.Toggle>().isOn = Transmission;
    }

    private void SaveSetting()
    {
        transmissionInt = (Transmission) ? 1 : 0;
        PlayerPrefs.SetInt(Constants.TRANSMISSION_PREF, transmissionInt);
    }
}
