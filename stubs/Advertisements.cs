// Stand-in for Unity Ads (UnityEngine.Advertisements), the ad service: an advert is ready once the
// service is initialized, and showing one prints that it plays.
using System;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        internal static bool initialized;

        public static void Initialize(string gameId, bool testMode) => initialized = true;

        public static bool IsReady() => initialized;

        public static void Show() => Console.WriteLine("advert plays");
    }
}
