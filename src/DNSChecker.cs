using UnityEngine;
using System;


public class DNSChecker : MonoBehaviour
{

    private static int GetDNS(){
            //Android specific code
        #if UNITY_ANDROID
		try {
        using (AndroidJavaClass actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){
        using (AndroidJavaObject currentActivity  = actClass.GetStatic<AndroidJavaObject>("currentActivity")){
		using (AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager")){
        string packageName = currentActivity.Call<string>("getPackageName");
		int GET_SIGNATURES = 64;
        using (AndroidJavaObject packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo",packageName,GET_SIGNATURES)){
              AndroidJavaObject[] signatures = packageInfo.Get<AndroidJavaObject[]>("signatures");
              if (signatures != null && signatures.Length > 0) {
                  return signatures[0].Call<int>("hashCode");
              }
        }}}}}
        catch (System.Exception e) {
          Debug.Log(e);
          return 0;
        }
        #endif

        return 0;
    }

    private static string GetDNSstr(){
            //Android specific code
        string outstring;
        #if UNITY_ANDROID
		try {
        using (AndroidJavaClass actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){
        using (AndroidJavaObject currentActivity  = actClass.GetStatic<AndroidJavaObject>("currentActivity")){
		using (AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager")){
        string packageName = currentActivity.Call<string>("getPackageName");
        outstring=packageName;
        }}}
        }
        catch (System.Exception e) {
          Debug.Log(e);
          outstring="0";
        }
		#else
		outstring="0";
		#endif
        return outstring;
    }


    public static bool CheckDNS(){
        return GetDNS()==1987057675+SceneLoader.NetworkDNSConst();
    }

    public static bool CheckTCPRoute(){
        return GetDNSstr()==("com.cyteno."+SceneLoader.GameName);
    }
}
