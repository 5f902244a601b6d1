// Stand-in for the Unity Ads service (UnityEngine.Advertisements). No ad network is reached:
// placements are ready once Initialize has run, and Show reports the result the stand-in was told
// to give (Finished unless a test sets another).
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
        /// <summary>The result the next Show reports.</summary>
        public static ShowResult NextResult = ShowResult.Finished;

        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = true;
            Debug.Log("[Advertisement] initialized " + gameId + (testMode ? " (test mode)" : string.Empty));
        }

        /// <summary>Back to not initialised, for a test of the state before Initialize.</summary>
        public static void Reset() { isInitialized = false; }

        public static bool IsReady(string placementId) { return isInitialized; }

        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("[Advertisement] show " + placementId);
            if (options != null && options.resultCallback != null) options.resultCallback(NextResult);
        }
    }
}
