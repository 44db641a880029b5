/*
 * Stores the chosen control scheme in PlayerPrefs and drives the radio group and options panel
 * that pick it. OnEnable shows the stored scheme in the radio group, and OnInputTypeChanged saves
 * a new one. OnInputOptionChanged flips an arrows or wheel scheme to its left or right variant,
 * then hides the options graphic that ShowControlTypeOptions reveals.
 */
using UnityEngine;

public class InputManager : MonoBehaviour
{
    private const string INPUT_TYPE_TAG = "input_type";

    public static InputType CurrentInputType
    {
        // Reads the stored int and casts it to InputType; with no saved key it defaults to
        // ACCELEROMETER.
        get { return (InputType)PlayerPrefs.GetInt(INPUT_TYPE_TAG, (int)InputType.ACCELEROMETER); }

        set { PlayerPrefs.SetInt(INPUT_TYPE_TAG, (int)value); }
    }

    public GameObject inputOptionsGraphic;

    [Space] public RadioGroup controlTypeRadioGroup;

    private void OnEnable()
    {
        if (controlTypeRadioGroup)
        {
            var index = (int)CurrentInputType;
            // When the stored value is past the last radio button, the right-hand variants map
            // back to their left-hand index so the shared button still lights up; any other
            // out-of-range index is ignored by SelectItem.
            if (index >= controlTypeRadioGroup.Count)
            {
                if (index == (int)InputType.ARROWS_RIGHT)
                {
                    index = (int)InputType.ARROWS_LEFT;
                }
                if (index == (int)InputType.VISUAL_WHEEL_RIGHT)
                {
                    index = (int)InputType.VISUAL_WHEEL_LEFT;
                }
            }
            controlTypeRadioGroup.SelectItem(index);
        }
    }

    public void OnInputTypeChanged(int type)
    {
        CurrentInputType = (InputType)type;
    }

    public void OnInputOptionChanged(int type)
    {
        // Option 0 picks the left variant and option 1 the right one; other schemes, such as the
        // accelerometer, are left unchanged.
        switch (CurrentInputType)
        {
            case InputType.ARROWS_LEFT:
                if (type == 1)
                {
                    OnInputTypeChanged((int)InputType.ARROWS_RIGHT);
                }
                break;
            case InputType.ARROWS_RIGHT:
                if (type == 0)
                {
                    OnInputTypeChanged((int)InputType.ARROWS_LEFT);
                }
                break;
            case InputType.VISUAL_WHEEL_LEFT:
                if (type == 1)
                {
                    OnInputTypeChanged((int)InputType.VISUAL_WHEEL_RIGHT);
                }
                break;
            case InputType.VISUAL_WHEEL_RIGHT:
                if (type == 0)
                {
                    OnInputTypeChanged((int)InputType.VISUAL_WHEEL_LEFT);
                }
                break;
        }
        // The options panel closes whichever option was picked.
        inputOptionsGraphic.SetActive(false);
    }

    public void ShowControlTypeOptions()
    {
        inputOptionsGraphic.SetActive(true);
    }
}
