/// <summary>
/// The app store a build is set up for.
/// </summary>
public enum Market
{
    GooglePlay,
    Amazon,
    AppStore
}
