// Stand-in for Unity Ads (UnityEngine.Advertisements), an ad service: ready once initialised; Show
// prints the placement and answers Finished on a later frame.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions { public Action<ShowResult> resultCallback; }

    public static class Advertisement
    {
        static bool _initialized;
        static Advertisement() { Engine.Unloaded += () => _initialized = false; }

        public static void Initialize(string gameId) { _initialized = true; }
        public static bool IsReady(string placement) => _initialized;

        public static void Show(string placement, ShowOptions options = null)
        {
            Debug.Log("[ads] video " + placement);
            Engine.Later(() => options?.resultCallback?.Invoke(ShowResult.Finished));
        }
    }
}
