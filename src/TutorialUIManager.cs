/*
 * Runs a one-time tutorial sequence. ShowTutorial hides all four panels, then shows the first one
 * whose PlayerPrefs flag is still 0. Once none remain, it switches the game manager to the main
 * game UI. TutorialFinished stores a flag and calls ShowTutorial again, so the panels advance one
 * by one.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialUIManager : MonoBehaviour {

    public GameObject orbitalSupportTutorial;
    public GameObject supportDroneTutorial;
    public GameObject specialAbilityTutorial;
    public GameObject weaponSelectTutorial;

    private GameManager myGm;

    /// <summary>
    /// type must be one of the four keys read in ShowTutorial; any other key leaves the same panel
    /// to be shown again.
    /// </summary>
    public void TutorialFinished(string type) {
        PlayerPrefs.SetInt(type, 1);
        PlayerPrefs.Save();
        ShowTutorial();
    }

    public void ShowTutorial() {
        if (myGm == null) {
            myGm = ObjectFinder.GetGameManager();
        }
        Debug.Log("SHow tutorial");

        if (orbitalSupportTutorial.activeSelf) {
            orbitalSupportTutorial.SetActive(false);
        }
        if (supportDroneTutorial.activeSelf) {
            supportDroneTutorial.SetActive(false);
        }
        if (specialAbilityTutorial.activeSelf) {
            specialAbilityTutorial.SetActive(false);
        }
        if (weaponSelectTutorial.activeSelf) {
            weaponSelectTutorial.SetActive(false);
        }

        // The orbital support panel is skipped while the currency count is 0, and it is shown on a
        // later call once there is currency.
        if (PlayerPrefs.GetInt("OrbitalSupportTutorial") == 0 && CurrencyExpManager.GetCurrencyCount() > 0) {
            orbitalSupportTutorial.SetActive(true);
            return;
        } else if (PlayerPrefs.GetInt("SupportDroneTutorial") == 0) {
            supportDroneTutorial.SetActive(true);
            return;
        } else if (PlayerPrefs.GetInt("SpecialAbilityTutorial") == 0) {
            specialAbilityTutorial.SetActive(true);
            return;
        } else if (PlayerPrefs.GetInt("WeaponSelectTutorial") == 0) {
            weaponSelectTutorial.SetActive(true);
            return;
        }
        if (myGm != null) {
            // if all tutorials are done, show the main game UI
            myGm.ChangeMode(UIScreen.UIScreenType.GameMainUI);
        }
    }

    public bool AllTutorialsShown() {
        int coinAmount = CurrencyExpManager.GetCurrencyCount();
        int orbPref = PlayerPrefs.GetInt("OrbitalSupportTutorial", 0);
        int specPref = PlayerPrefs.GetInt("SpecialAbilityTutorial", 0);
        int dronePref = PlayerPrefs.GetInt("SupportDroneTutorial", 0);
        int weaponPref = PlayerPrefs.GetInt("WeaponSelectTutorial", 0);

        // An unfinished orbital tutorial counts as done while the currency is 0, matching the skip
        // in ShowTutorial; for example, 0 coins with the other three flags at 1 gives true.
        return ((orbPref == 1) || ((orbPref == 0) && (coinAmount == 0))) &&
        ((dronePref == 1) && (weaponPref == 1)) && (specPref == 1);
    }
}
