/*
 * On its first Start it asks SceneLoader to load the "menu" level and then sets up Appodeal.
 * InitializeAds reads the stored GDPR consent status, using status 0 when no value is saved, and
 * initializes rewarded video with consent only when that status equals accepted.
 */
using UnityEngine;

public class AutoSceneLoader: MonoBehaviour {

   private void Start () {
        SceneLoader.LoadLevel("menu", null);
        InitializeAds();
    }

    public void InitializeAds()
    {
        GDPRmanager.ConsentStatus consentStatus = (GDPRmanager.ConsentStatus)PlayerPrefs.GetInt(GDPRmanager.GDPRConsentKey, 0);
        bool hasConsent = consentStatus == GDPRmanager.ConsentStatus.accepted;
        // Location check, rewarded-video auto-caching and one disabled network are all set before
        // initialize, so they are in place when the SDK starts.
        AppodealAds.Unity.Api.Appodeal.disableLocationPermissionCheck();
        AppodealAds.Unity.Api.Appodeal.setAutoCache(AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO, true);
        AppodealAds.Unity.Api.Appodeal.disableNetwork("vungle");
        Debug.Log("Inintialize Appodeal on first start of StartScene with consent status " + consentStatus + ", hasConsent value is: " + hasConsent);
        AppodealAds.Unity.Api.Appodeal.initialize(AdManager.appKey, AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO, hasConsent);
    }
}
