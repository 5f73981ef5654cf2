// Stands in for Unity Ads (UnityEngine.Advertisements): an ad is always ready, and showing one
// shows nothing and reports it watched to the end (ShowResult.Finished) at once.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static void Initialize(string appId)
        {
        }

        public static bool isReady()
        {
            return true;
        }

        public static void Show(string zoneId, ShowOptions options)
        {
            Debug.Log("Unity Ads: " + zoneId + " (no ad shown) finished");
            if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished);
        }
    }
}
