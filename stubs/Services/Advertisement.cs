// Plain stand-in for Unity Ads 1.x: no ad is ready unless a test or the host sets `ready`; Show answers at
// once with `result`.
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
        public static bool ready;
        public static ShowResult result = ShowResult.Finished;

        public static bool isInitialized { get; private set; }

        public static void Initialize(string appId, bool testMode)
        {
            isInitialized = true;
        }

        public static bool isReady()
        {
            return ready;
        }

        public static void Show(string zoneId, ShowOptions options)
        {
            options.resultCallback(result);
        }
    }
}
