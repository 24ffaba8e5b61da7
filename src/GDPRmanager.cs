/*
 * Shows a consent dialog and stores the player's choice in PlayerPrefs under GDPRConsentKey as the
 * integer value of ConsentStatus. Awake registers the most recently awakened component as the
 * static instance. The static wrappers forward to that instance, or return unknown or do nothing
 * when no instance exists. The accept and decline handlers hide the main screen and pass the
 * choice to SetConcentStatusInstance. That method reloads the stored value, returns early if it
 * already matches, and otherwise writes, calls the matching enable or disable method and saves.
 */
using UnityEngine;
using UnityEngine.UI;

public class GDPRmanager : MonoBehaviour
{
    public UISingleScreenBase GDPRconsentMain;
    public UISingleScreenBase GDPRconsentYes;
    
    public static string GDPRConsentKey = "GDPRConsentKey";
    
    /// <summary>
    /// These numeric values are exactly what is stored in PlayerPrefs, and the getters cast the
    /// stored int straight back to this enum.
    /// </summary>
    public enum ConsentStatus
    {
        unknown  = 0,
        declined = 1,
        accepted = 2
    }

    public ConsentStatus consentStatus;
    
    public static GDPRmanager instance {get; private set;}

    void Awake()
    {
        instance = this;
    }

    public void ShowGDPRconsentDialogInstance()
    {
        // The dialog appears only while the stored value is 0, which is also the result when the
        // key was never written. A stored 1 (declined) or 2 (accepted) suppresses it.
        // ShowGDPRconsentForced skips this check.
        if (PlayerPrefs.GetInt(GDPRConsentKey, 0) == 0)
        {
            GDPRconsentMain.ActivateScreen();
            GDPRconsentMain.Localize();
        }
    }

    public void ShowGDPRconsentForced()
    {
        GDPRconsentMain.ActivateScreen();
        GDPRconsentMain.Localize();
    }

    public void GDPRaccepted()
    {
        GDPRconsentMain.DeactivateScreen();
        GDPRconsentYes.ActivateScreen();
        GDPRconsentYes.Localize();
        
        SetConcentStatusInstance(ConsentStatus.accepted);
    }

    public void GDPRdeclined()
    {
        GDPRconsentMain.DeactivateScreen();
        SetConcentStatusInstance(ConsentStatus.declined);
    }

    private void SetConcentStatusInstance(ConsentStatus _concentStatus)
    {
        Debug.Log("Set Appodeal consent status: " + _concentStatus);
        
        // The status is reloaded from PlayerPrefs before the comparison, so the early return
        // depends on the persisted value and not on the field. For example, if 2 is stored and
        // accepted is requested, nothing is written or saved.
        consentStatus = (ConsentStatus)PlayerPrefs.GetInt(GDPRConsentKey, 0);

        if (consentStatus == _concentStatus)
        {
            return;
        }

        consentStatus = _concentStatus;
        
        switch (_concentStatus)
        {
            case ConsentStatus.unknown:
                PlayerPrefs.SetInt(GDPRConsentKey, 0);
                DisablePersonalDataCollection();
            break;
            
            case ConsentStatus.declined:
                PlayerPrefs.SetInt(GDPRConsentKey, 1);
                DisablePersonalDataCollection();
            break;
            
            case ConsentStatus.accepted:
                PlayerPrefs.SetInt(GDPRConsentKey, 2);
                EnablePersonalDataCollection();
            break;
        }
        
        // Save is reached only when the status actually changed.
        PlayerPrefs.Save(); 
    }

    private ConsentStatus GetAdConcentStatusInstance()
    {
        consentStatus = (ConsentStatus)PlayerPrefs.GetInt(GDPRConsentKey, 0);

        return consentStatus;
    }

    public void ShowPrivacyPolicy()
    {
        Application.OpenURL("https://privacy.example/privacy-policy");
    }

    private void EnablePersonalDataCollection()
    {
    }

    private void DisablePersonalDataCollection()
    {
    }

    /// <summary>
    /// If no GDPRmanager has run Awake, this returns unknown, the same result as an empty
    /// PlayerPrefs.
    /// </summary>
    public static ConsentStatus GetAdConcentStatus()
    {
        if (instance != null)
        {
            return instance.GetAdConcentStatusInstance();
        }

        return ConsentStatus.unknown;
    }

    public static void SetAdConcentStatus(ConsentStatus _concentStatus)
    {
        if (instance != null)
        {
            instance.SetConcentStatusInstance(_concentStatus);
        }
    }

    public static void ShowGDPRConcentDialog()
    {
        if (instance != null)
        {
            instance.ShowGDPRconsentForced();
        }
    }
}
