/// <summary>
/// Game modes: free ride or race, each single-player or multiplayer.
/// </summary>
public enum GameType
{
    FREE_RIDE,
    MULTIPLAYER_FREE_RIDE,
    RACE,
    MULTIPLAYER_RACE
}
