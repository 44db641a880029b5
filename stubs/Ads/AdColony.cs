// Stand-in for the AdColony SDK (static class AdColony): zones become available once configured; a shown video completes at once.
using System.Collections.Generic;

public static class AdColony
{
    public delegate void V4VCResultDelegate(bool success, string name, int amount);

    public static V4VCResultDelegate OnV4VCResult;

    static readonly HashSet<string> s_zones = new HashSet<string>();

    public static void Configure(string appVersion, string appId, params string[] zoneIds)
    {
        foreach (string zone in zoneIds)
            s_zones.Add(zone);
    }

    public static bool IsVideoAvailable(string zoneId)
    {
        return AdsStandIn.available && zoneId != null && s_zones.Contains(zoneId);
    }

    public static bool IsV4VCAvailable(string zoneId)
    {
        return IsVideoAvailable(zoneId);
    }

    // A plain (unrewarded) video plays and ends at once; the game listens to no callback for it.
    public static void ShowVideoAd(string zoneId)
    {
    }

    public static void OfferV4VC(bool postPopup, string zoneId)
    {
        bool shown = IsV4VCAvailable(zoneId);
        OnV4VCResult?.Invoke(shown, "Coins", shown ? 1 : 0);
    }
}
