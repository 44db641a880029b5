// Stand-in for Unity Ads (UnityEngine.Advertisements.Advertisement, ShowOptions, ShowResult): ready once initialised; a shown ad finishes at once.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }

        public static void Initialize(string appId, bool testMode = false)
        {
            isInitialized = true;
        }

        public static bool IsReady()
        {
            return isInitialized && AdsStandIn.available;
        }

        /// <summary>
        /// The placement ID is ignored here; real Unity Ads reports readiness per placement.
        /// </summary>
        public static bool IsReady(string placementId)
        {
            return IsReady();
        }

        public static void Show()
        {
            Show(null, null);
        }

        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = IsReady(placementId) ? ShowResult.Finished : ShowResult.Failed;
            if (options != null && options.resultCallback != null)
                options.resultCallback(result);
        }
    }
}
