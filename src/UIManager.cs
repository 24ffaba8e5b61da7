using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

// Handles UI Screen changes and related actions. 
public class UIManager : MonoBehaviour {

    public AudioSource clickSource;

    public UIScreen.UIScreenType defaultScreen;     // UI must always have a default screen. if player turns on the game or pressed BACK on UI, this screen is shown.
    protected UIScreen[] uiScreens;                 // Holds reference of all UIScreen type components on this GameObject and child GameObject 
    protected UIScreen activeUiScreen;              // Holds the active UIScreen. It is a way to track which screen is open at the moment
    protected UIScreen activeUiScreenTemp;          // Temporary variable

    protected UIScreen.UIScreenType previousScreen;  // holds a reference of the previous screen to return it when previous is selected

    protected PlayerSpawner.GameMode gameMode;

    private static Dictionary<string, int> getDict;

    public PlayerSpawner.GameMode GameMode {
        get {
            return gameMode;
        }
        set {
            gameMode = value;
        }
    }

    /// <summary>
    /// Does nothing when the target is already active. Previous resolves to the stored screen. Any
    /// other target first stores the current screen as previous.
    /// </summary>
    public virtual void ChangeMode(UIScreen.UIScreenType targetScreen) {
        if (activeUiScreen != null && targetScreen == activeUiScreen.screenType) {
            return;
        }
        
        // These four targets call ShowYS on ADManager before the switch happens.
        if ((targetScreen ==
            UIScreen.UIScreenType.MenuArmoryUI)
            || (targetScreen == UIScreen.UIScreenType.MenuLevelSelectUI)
            || (targetScreen 
            == UIScreen.UIScreenType.GamePauseUI) 
            || (targetScreen 
            == UIScreen.UIScreenType.GameOverUI)) {
            ADManager.Instance.ShowYS();
        }

        // if previous screen is selected, change it to stored previous screen
        if (targetScreen == UIScreen.UIScreenType.Previous) {
            // to prevent target screen is same as active screen. assign default screen as target screen
            targetScreen = previousScreen;
            // If the stored previous screen is the active one, fall back to the default screen, so
            // Previous never reopens the current screen.
            if (previousScreen == activeUiScreen.screenType) {
                ChangeMode(defaultScreen);
                return;
            }
        } else {        // if previous screen request is not sent, store active screen as previous.        
            if (activeUiScreen != null) {
                previousScreen = activeUiScreen.screenType;
            } else {
                previousScreen = defaultScreen;
            }
        }

        // Scans in uiScreens order, and only the first screen with a matching type is used.
        for (int i = 0; i < uiScreens.Length; i++) {
            activeUiScreen = uiScreens[i];
            if (activeUiScreen.screenType == targetScreen) {

                // Overlay screens open on top and leave the other screens as they are.
                if (!activeUiScreen.overlayScreen) {
                    for (int j = 0; j < uiScreens.Length; j++) {
                        if (uiScreens[j] != activeUiScreen) {
                            uiScreens[j].DeactivateScreen();
                        }
                    }
                }

                activeUiScreen.ActivateScreen();
                CheckBackButtonStatus();

                // This screen becomes the target of GoToDefaultScreen and of the Previous
                // fallback.
                if (activeUiScreen.defaultAfterActivation) {
                    defaultScreen = activeUiScreen.screenType;
                }
                return;
            }
        }
    }

    public void GoToDefaultScreen() {
        ChangeMode(defaultScreen);
    }

    /// <summary>
    /// Acts on the first screen of this type only, and leaves activeUiScreen and previousScreen
    /// untouched.
    /// </summary>
    public virtual void DeactivateScreen(UIScreen.UIScreenType targetScreen) {
        for (int i = 0; i < uiScreens.Length; i++) {
            activeUiScreenTemp = uiScreens[i];
            if (activeUiScreenTemp.screenType == targetScreen) {
                activeUiScreenTemp.DeactivateScreen();
                return;
            }
        }
    }

    /// <summary>
    /// Acts on the first screen of this type only, and leaves activeUiScreen and previousScreen
    /// untouched.
    /// </summary>
    public virtual void ActivateScreen(UIScreen.UIScreenType targetScreen) {
        for (int i = 0; i < uiScreens.Length; i++) {
            activeUiScreenTemp = uiScreens[i];
            if (activeUiScreenTemp.screenType == targetScreen) {
                activeUiScreenTemp.ActivateScreen();
                return;
            }
        }
    }

    public virtual void CheckBackButtonStatus() {

    }

    public virtual void ShowLeaderboard() {
    }

    /// <summary>
    /// Maps scene names game_level0 to game_level9 to their leaderboard id. Any other scene, menus
    /// included, gets the default id.
    /// </summary>
    public string getLeaderboard() {
        switch (SceneManager.GetActiveScene().name) {
            case "game_level0":
                return "LEADERBOARD_ID_LEVEL0";
            case "game_level1":
                return "LEADERBOARD_ID_LEVEL1";
            case "game_level2":
                return "LEADERBOARD_ID_LEVEL2";
            case "game_level3":
                return "LEADERBOARD_ID_LEVEL3";
            case "game_level4":
                return "LEADERBOARD_ID_LEVEL4";
            case "game_level5":
                return "LEADERBOARD_ID_LEVEL5";
            case "game_level6":
                return "LEADERBOARD_ID_LEVEL6";
            case "game_level7":
                return "LEADERBOARD_ID_LEVEL7";
            case "game_level8":
                return "LEADERBOARD_ID_LEVEL8";
            case "game_level9":
                return "LEADERBOARD_ID_LEVEL9";
            default:
                return "LEADERBOARD_ID_DEFAULT";
        }

    }

    public void clickPlay() {
        if (clickSource != null) {
            clickSource.Play();
        }
    }

    #region UI Leaderboard functions
    // interface code for showing/hiding google play button on menu screen
    public virtual void ShowSignInButton(bool show) {

    }

    public virtual void HideGPButtons() {
    }
    #endregion

    /// <summary>
    /// includeInactive is true, so screens that are already disabled are still found. This must run
    /// before ChangeMode reads uiScreens.
    /// </summary>
    protected virtual void FindComponents() {
        uiScreens = transform.GetComponentsInChildren<UIScreen>(true); // find all child screens automatically
    }
}
