/*
 * Switches on the toggle that matches the saved control type at load and, on OK, saves ControlType
 * and passes it to the main controller.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleControls : MonoBehaviour
{
    public int ControlType { get; set; }

    public GameObject toggleGSensor;
    public GameObject toggleArrows;
    public GameObject toggleWheel;

    bool isInit = false;

    void Awake()
    {
        LoadControlType();
    }

    private void LoadControlType()
    {
        ControlType = PlayerPrefs.GetInt(Constants.CONTROL_TYPE_PREF, 0);
        // Stored values out of range are clamped, so 5 becomes 2 and selects the wheel toggle, and
        // -1 becomes 0.
        ControlType = Mathf.Clamp(ControlType, 0, 2);

        // Only the matching toggle is switched on here, and the others are left as they are.
        switch (ControlType)
        {
            case 0:
                toggleGSensor.GetComponent<UnityEngine.UI.Toggle>().isOn = true;
                break;
            case 1:
                toggleArrows.GetComponent<UnityEngine.UI.Toggle>().isOn = true;
                break;
            case 2:
                toggleWheel.GetComponent<UnityEngine.UI.Toggle>().isOn = true;
                break;
        }

        isInit = true;
    }

    public void OnBtnOkSelectedControls()
    {
        // ControlType has a public setter, so it is clamped again before it is saved.
        ControlType = Mathf.Clamp(ControlType, 0, 2);
        PlayerPrefs.SetInt(Constants.CONTROL_TYPE_PREF, ControlType);

        GameObject.FindGameObjectWithTag(Constants.MAIN_TAG).GetComponent<GameController3>().SetControlType(ControlType);
    }
}
