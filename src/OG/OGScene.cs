namespace OG
{
    // Build indexes: SceneLoader loads index 3 as the preloader.
    public enum OGScene
    {
        INIT = 0,
        MENU = 1,
        GARAGE = 2,
        PRELOADER = 3,
        LEVEL_1 = 4
    }
}
