// Stand-in for the Chartboost SDK (ChartboostSDK.Chartboost, CBLocation, CBImpressionError): ads are shown at once and raise the SDK's events.
using System;
using System.Collections.Generic;

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation("Default");
        public static readonly CBLocation MainMenu = new CBLocation("Main Menu");

        readonly string m_name;

        CBLocation(string name)
        {
            m_name = name;
        }

        public override string ToString()
        {
            return m_name;
        }
    }

    public enum CBImpressionError { Internal, NoAdFound, NetworkFailure }

    public static class Chartboost
    {
        public static event Action<CBLocation> didDisplayInterstitial;
        public static event Action<CBLocation> didCloseInterstitial;
        public static event Action<CBLocation> didClickInterstitial;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
        public static event Action<CBLocation, int> didCompleteRewardedVideo;

        static readonly HashSet<CBLocation> s_cachedRewarded = new HashSet<CBLocation>();

        // The "more apps" page is never shown by the game; caching it has nothing to keep.
        public static void cacheMoreApps(CBLocation location)
        {
        }

        public static void showInterstitial(CBLocation location)
        {
            if (!AdsStandIn.available)
            {
                didFailToLoadInterstitial?.Invoke(location, CBImpressionError.NoAdFound);
                return;
            }
            didDisplayInterstitial?.Invoke(location);
            didCloseInterstitial?.Invoke(location);
        }

        public static bool hasRewardedVideo(CBLocation location)
        {
            return AdsStandIn.available && s_cachedRewarded.Contains(location);
        }

        public static void cacheRewardedVideo(CBLocation location)
        {
            if (AdsStandIn.available)
                s_cachedRewarded.Add(location);
        }

        public static void showRewardedVideo(CBLocation location)
        {
            if (!hasRewardedVideo(location))
                return;
            s_cachedRewarded.Remove(location);
            // The reward is always 1 here; the real SDK passes the amount configured for the
            // location.
            didCompleteRewardedVideo?.Invoke(location, 1);
        }
    }
}
