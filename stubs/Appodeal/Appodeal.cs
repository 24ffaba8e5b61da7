// Stand-in for the Appodeal Unity plugin: records initialisation; no ad ever loads or shows by itself.
using AppodealAds.Unity.Common;

namespace AppodealAds.Unity.Common
{
    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoFinished(double amount, string name);
        void onRewardedVideoFailedToLoad();
        void onRewardedVideoClosed(bool finished);
    }
}

namespace AppodealAds.Unity.Api
{
    public static class Appodeal
    {
        public const int REWARDED_VIDEO = 2;

        // What the game asked of the SDK, for anyone (a test) to read.
        public static bool initialized;
        public static int initializedAdTypes;
        public static bool initializedWithConsent;
        public static IRewardedVideoAdListener rewardedVideoListener;

        /// <summary>Ad types with an ad ready to show: none unless set from outside (nothing loads here).</summary>
        public static int loadedAdTypes;

        static Appodeal()
        {
            UnityEngine.Engine.OnReset += () =>
            {
                initialized = false;
                initializedAdTypes = 0;
                initializedWithConsent = false;
                rewardedVideoListener = null;
                loadedAdTypes = 0;
            };
        }

        // Settings of ad loading, which never happens here.
        public static void disableLocationPermissionCheck()
        {
        }

        public static void setAutoCache(int adTypes, bool autoCache)
        {
        }

        public static void disableNetwork(string network)
        {
        }

        public static void initialize(string appKey, int adTypes, bool hasConsent)
        {
            initialized = true;
            initializedAdTypes = adTypes;
            initializedWithConsent = hasConsent;
        }

        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener)
        {
            rewardedVideoListener = listener;
        }

        public static bool isLoaded(int adTypes)
        {
            return (loadedAdTypes & adTypes) != 0;
        }

        /// <summary>Takes a loaded ad off the shelf; there is no screen to play it on, so no callback comes from here.</summary>
        public static bool show(int adTypes)
        {
            if (!isLoaded(adTypes))
            {
                return false;
            }
            loadedAdTypes &= ~adTypes;
            return true;
        }
    }
}
