/// <summary>
/// The two sides a blinker can signal.
/// </summary>
public enum BlinkerDirection
{
    LEFT,
    RIGHT
}
