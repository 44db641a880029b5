/// <summary>
/// Where the player is: menus, loading, pause or play.
/// </summary>
public enum Location
{
    MainMenu,
    Garage,
    Loading,
    Pause,
    MissionEnd,
    InGame
}
