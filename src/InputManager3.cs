using EVP;
using UnityEngine;

// Keeps the player's transmission and control type (the prefs ToggleTransmission and ToggleControls write)
// and hands them to the player car's inputs; disabling it stops the mobile input.
public class InputManager3 : MonoBehaviour
{
    static readonly InputType[] CONTROL_INPUTS = { InputType.ACCELEROMETER, InputType.ARROWS_LEFT, InputType.VISUAL_WHEEL_LEFT };

    public VehicleMobileInput mobileInput;

    public bool ManualTransmission
    {
        get { return PlayerPrefs.GetInt(Constants.TRANSMISSION_PREF, 1) == 1; }
        set { PlayerPrefs.SetInt(Constants.TRANSMISSION_PREF, value ? 1 : 0); Apply(); }
    }

    public int ControlType
    {
        get { return Mathf.Clamp(PlayerPrefs.GetInt(Constants.CONTROL_TYPE_PREF, 0), 0, 2); }
        set { PlayerPrefs.SetInt(Constants.CONTROL_TYPE_PREF, value); Apply(); }
    }

    void OnEnable()
    {
        Apply();
    }

    void OnDisable()
    {
        if (mobileInput)
        {
            mobileInput.enabled = false;
        }
    }

    void Apply()
    {
        GameController3 game = GetComponent<GameController3>();
        Transform car = game ? game.GetPlayerCar() : null;
        if (car)
        {
            car.GetComponent<VehicleStandardInput>().continuousForwardAndReverse = !ManualTransmission;
        }
        if (mobileInput && enabled)
        {
            mobileInput.enabled = false;
            mobileInput.inputTupe = CONTROL_INPUTS[ControlType];
            if (car)
            {
                mobileInput.target = car.GetComponent<VehicleController>();
            }
            mobileInput.enabled = true;
        }
    }
}
