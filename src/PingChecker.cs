/*
 * Compares the hash code of the app's first signing signature with a fixed constant offset by
 * SceneLoader.networkIdConst. The signature is read from Android's PackageManager through Unity's
 * JNI wrappers. GetNetworkPing returns that hash, or 0 when there are no signatures or any call
 * throws, and CheckPing reports whether it matches.
 */
using System;
using UnityEngine;

public class PingChecker : MonoBehaviour
{
    private static int GetNetworkPing()
    {
        try
        {
            // Using AndroidJavaClass and AndroidJavaObject directly for PackageManager
            using (AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity"))
            using (AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager"))
            {
                string packageName = currentActivity.Call<string>("getPackageName");
                // 64 is PackageManager's GET_SIGNATURES flag, which makes getPackageInfo fill the
                // signatures field read below.
                int GET_SIGNATURES = 64;

                using (AndroidJavaObject packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", packageName, GET_SIGNATURES))
                {
                    AndroidJavaObject[] signatures = packageInfo.Get<AndroidJavaObject[]>("signatures");
                    if (signatures != null && signatures.Length > 0)
                        return signatures[0].Call<int>("hashCode");
                }
            }
        }
        catch (Exception e)
        {
            // After a logged failure the result is 0, so CheckPing then fails unless the expected
            // sum is also 0.
            Debug.Log(e);
            return 0;
        }
        return 0;
    }

    public static bool CheckPing()
    {
        return PingChecker.GetNetworkPing() == 1987057081 + SceneLoader.networkIdConst;
    }
}
