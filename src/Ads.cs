// AdsManager steps through these by ++ and wraps past Chartboost, the last, back to UnityAds, the first.
public enum Ads
{
    UnityAds,
    AdColony,
    Chartboost
}
