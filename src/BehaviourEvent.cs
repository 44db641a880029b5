// Ordinals are used by CarBehaviour.ShareBehaviourEvent(int) from scene events.
public enum BehaviourEvent
{
    /// <summary>
    /// The first sixteen values come in pairs, each event followed by its opposite (close, cannot,
    /// unlocked or off); HORN, STOP and GIRL_SIT_REQUEST have no opposite.
    /// </summary>
    DRIVER_DOOR = 0,
    DRIVER_DOOR_CLOSE = 1,
    CAN_ENTER = 2,
    CANNOT_ENTER = 3,
    GAS_TANK = 4,
    GAS_TANK_CLOSE = 5,
    CAR_DOORS_LOCKED = 6,
    CAR_DOORS_UNLOCKED = 7,
    EMERGENCY = 8,
    EMERGENCY_OFF = 9,
    LEFT_BLINKER = 10,
    LEFT_BLINKER_OFF = 11,
    RIGHT_BLINKER = 12,
    RIGHT_BLINKER_OFF = 13,
    FRONT_LIGHT = 14,
    FRONT_LIGHT_OFF = 15,
    HORN = 16,
    STOP = 17,
    GIRL_SIT_REQUEST = 18
}
