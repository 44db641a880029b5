using EVP;
using UnityEngine;

// Keeps the player's transmission and control type and hands them to the player car's inputs: the touch controls are
// the input that the level's InputContainer builds for the type; disabling it stops the mobile input.
// The control type is the menu's (InputManager, "input_type"); the level's settings (ToggleControls) see it as
// 0 G-sensor, 1 arrows, 2 wheel in Constants.CONTROL_TYPE_PREF.
public class InputManager3 : MonoBehaviour
{
    static readonly InputType[] CONTROL_INPUTS = { InputType.ACCELEROMETER, InputType.ARROWS_LEFT, InputType.VISUAL_WHEEL_LEFT };

    public VehicleMobileInput mobileInput;
    public InputContainer inputContainer;

    public bool ManualTransmission
    {
        get { return PlayerPrefs.GetInt(Constants.TRANSMISSION_PREF, 1) == 1; }
        set { PlayerPrefs.SetInt(Constants.TRANSMISSION_PREF, value ? 1 : 0); Apply(); }
    }

    // ARROWS_RIGHT and VISUAL_WHEEL_RIGHT are arrows and wheel too.
    public int ControlType
    {
        get { return System.Array.IndexOf(CONTROL_INPUTS, (InputType)((int)InputManager.CurrentInputType % 3)); }
        set
        {
            if (value != ControlType)
            {
                InputManager.CurrentInputType = CONTROL_INPUTS[Mathf.Clamp(value, 0, 2)];
                if (inputContainer)
                {
                    inputContainer.enabled = false;
                    inputContainer.enabled = true;
                }
            }
            PlayerPrefs.SetInt(Constants.CONTROL_TYPE_PREF, ControlType);
            Apply();
        }
    }

    void Awake()
    {
        PlayerPrefs.SetInt(Constants.CONTROL_TYPE_PREF, ControlType);
        if (inputContainer)
        {
            inputContainer.onMobileInputCreated += InputContainer_onMobileInputCreated;
        }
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

    void InputContainer_onMobileInputCreated(VehicleMobileInput input)
    {
        if (mobileInput)
        {
            Destroy(mobileInput.gameObject);
        }
        mobileInput = input;
        Apply();
    }

    public void OnBtnGearUp()
    {
        ShiftGear(1);
    }

    public void OnBtnGearDown()
    {
        ShiftGear(-1);
    }

    // Steps P, R, N, D.
    void ShiftGear(int step)
    {
        if (mobileInput)
        {
            mobileInput.setCurrentTransmissionMode((VehicleMobileInput.Transmission)Mathf.Clamp((int)mobileInput.TransInput + step, 0, 3));
        }
    }

    // Also called by GameController3 when it hands the player a car: the touch controls follow.
    public void Apply()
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
            mobileInput.inputTupe = InputManager.CurrentInputType;
            if (car)
            {
                mobileInput.target = car.GetComponent<VehicleController>();
            }
            mobileInput.enabled = true;
        }
    }
}
