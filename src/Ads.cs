// AdsManager steps through these by ++ and wraps past 2 back to UnityAds, the first.
public enum Ads
{
    UnityAds,
    AdColony,
    Chartboost
}
