// Stand-in for Unity Ads (UnityEngine.Advertisements): an ad is always ready, and a shown ad
// ends Finished through the ShowOptions callback.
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
        public static bool IsReady() { return true; }
        public static bool IsReady(string placementId) { return true; }

        public static void Show() { Show("video", null); }
        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("ad " + placementId);
            if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished);
        }
    }
}
