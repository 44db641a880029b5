// A room without the type property reads as 0, UNDEFINED.
public enum RoomType
{
    UNDEFINED = 0,
    FREE_RIDE = 1,
    RACE = 2,
    TIME_TRIAL = 3
}
