// Stand-in for Unity Ads (UnityEngine.Advertisements): the ad service. Every ad shown is watched to
// the end.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public enum DebugLevel { None = 0, Error = 1, Warning = 2, Info = 4, Debug = 8 }

        private static bool s_Initialized;

        public static bool isSupported
        {
            get { return true; }
        }

        public static DebugLevel debugLevel { get; set; }

        public static void Initialize(string gameId, bool testMode)
        {
            s_Initialized = true;
        }

        public static bool IsReady(string placementId)
        {
            return s_Initialized;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Debug.Log("[ads] Show " + placementId);
            if (showOptions != null && showOptions.resultCallback != null)
            {
                // Reports Finished at once inside Show, unlike Unity Ads, which calls back only
                // once the ad has closed.
                showOptions.resultCallback(ShowResult.Finished);
            }
        }
    }
}
