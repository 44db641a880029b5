// Stored as an int in prefs "input_type": the radio group holds the first three, and
// InputManager shows ARROWS_RIGHT (3) and VISUAL_WHEEL_RIGHT (4) on items 0 and 1.
public enum InputType
{
    ARROWS_LEFT = 0,
    VISUAL_WHEEL_LEFT = 1,
    ACCELEROMETER = 2,
    ARROWS_RIGHT = 3,
    VISUAL_WHEEL_RIGHT = 4
}
