// Stand-in for UnityEngine's Social (no social platform here: the local user is never signed in).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get { return false; } }
        }

        sealed class NoPlatform : ISocialPlatform
        {
            readonly LocalUser user = new LocalUser();
            public ILocalUser localUser { get { return user; } }
        }

        static readonly ISocialPlatform active = new NoPlatform();

        public static ISocialPlatform Active { get { return active; } }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            // Here the callback always gets false and nothing is reported; Unity hands the score
            // to the active platform.
            Debug.Log("Social.ReportScore(" + score + ", " + board + "): not signed in");
            if (callback != null) callback(false);
        }

        public static void ShowLeaderboardUI()
        {
            Debug.Log("Social.ShowLeaderboardUI: no social platform");
        }
    }
}
