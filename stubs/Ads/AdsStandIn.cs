// Stand-in switch shared by the ad SDK stand-ins (Chartboost, AdColony, Unity Ads): not part of any SDK.
public static class AdsStandIn
{
    // False makes every ad network report that no ad is available (for the game's "no video" paths).
    public static bool available = true;
}
