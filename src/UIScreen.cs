using UnityEngine;
using System.Collections;

/// <summary>
/// Guarantees the Canvas and CanvasGroup that FindComponents fetches.
/// </summary>
[RequireComponent(typeof(Canvas))]
[RequireComponent(typeof(CanvasGroup))]
public class UIScreen : MonoBehaviour {
    /// <summary>
    /// Unity stores enum fields as ints, so inserting or reordering members changes the screenType
    /// saved in scenes.
    /// </summary>
    public enum UIScreenType {
        Empty,                                     
        Previous,
        GameMainUI,
        GameLobbyUI,
        GamePauseUI,
        GameRespawnUIPVE,
        GameTutorialUI,
        GameGetCrystalsUI,
        GameGetCrystalsAdUI,
        GameNoAdUI,
        GameOrbitalSupportUI,
        GameLoginUI,
		GameRespawnUI,
        GameOverUI,
		GameMissionCompleteUI,
        Empty2,
        Empty3,
        Empty4,
        Empty5,
        MenuMainUI,
		MenuLevelSelectUI,
		MenuArmoryUI,
		MenuSupportUI,
		MenuSettingsUI,
		MenuMultiplayerUI,
    }

    public UIScreenType screenType;                // Determines the screen type that will be shown in UI

    public bool overlayScreen;                     // determines if screen will cover full screen or will be activated together with other screens. 
    public bool disableOnlyCanvas;                 // if true, only the canvas is disabled instead of the whole GameObject
    public bool defaultAfterActivation;            // if true default screen will change to self

    public float activateAnimTime = 0.2f;    
    public float deactivateAnimTime = 0.2f;    

    public GameObject dependingGameObject;         // will be activated when screen is activated
    public Canvas dependingCanvas;                 // will be activated when screen is activated
    // will be deactivated when screen is desactivated

    public float forcedTimeScale = 1; // used to pause the game when viewing menus for game modes
    protected UIScreenType previousScreenType;      // holds a reference of the previous screen to return it when previous is selected

    protected CanvasGroup canvasGroup;
    protected Canvas canvas;
    protected GameObject screenGameObject;
    protected UIManager uiManager;                  // holds a reference to UIManager 

    /// <summary>
    /// Starts true and is cleared by DisableWithDelay one frame after Awake.
    /// </summary>
    [SerializeField]
    private bool screenActivated = true;            // tracks whether screen is activated

    public bool ScreenActivated {
        get {
            return screenActivated;
        }
    }

    protected void Awake() {
        FindComponents();
    }

    /// <summary>
    /// Activates the screen according to its properties.
    /// </summary>
    public virtual void ActivateScreen() {
        // The flag guard keeps repeated calls from restarting the fade.
        if (screenActivated) {
            return;
        }

        screenActivated = true;
        // A fade-out still running from a quick deactivation would hide the screen when it ends.
        StopAllCoroutines();
        // forcedTimeScale applies only in offline mode. Online, the time scale is always reset to
        // 1.
        if (PhotonNetwork.offlineMode) {
            Time.timeScale = forcedTimeScale;
        } else {
            Time.timeScale = 1;
        }

        // Depending objects are enabled before the screen itself shows.
        ActionsOnActivation();

        if (!disableOnlyCanvas) {
            screenGameObject.SetActive(true);
        }

        canvas.enabled = true;
        StartCoroutine(ActivateScreenCor());
    }

    public virtual void DeactivateScreen() {
        if (!screenActivated) {
            return;
        }
        // The flag is cleared at once, but the object or canvas is hidden only when the fade ends.
        ActionsOnDeactivation();
        screenActivated = false;

        StartCoroutine(DeactivateScreenCor());

    }

    protected IEnumerator ActivateScreenCor() {
        // Uses real time, so fades still run when the time scale is 0. With a time of 0.2, alpha
        // is 0.25 after 0.05 s.
        float effectStartTime = Time.realtimeSinceStartup;
        float effectEndTime = Time.realtimeSinceStartup + activateAnimTime;

        canvas.enabled = true;
        while (Time.realtimeSinceStartup <= effectEndTime) {
            canvasGroup.alpha = (Time.realtimeSinceStartup - effectStartTime) / activateAnimTime;
            yield return null;
        }
        // Set to exactly 1, since the last loop frame stops short of it.
        canvasGroup.alpha = 1f;
    }

    protected IEnumerator DeactivateScreenCor() {
        float effectStartTime = Time.realtimeSinceStartup;
        float effectEndTime = Time.realtimeSinceStartup + deactivateAnimTime;
        while (Time.realtimeSinceStartup <= effectEndTime) {
            canvasGroup.alpha = 1 - (Time.realtimeSinceStartup - effectStartTime) / deactivateAnimTime;
            yield return null;
        }
        canvasGroup.alpha = 0f;
        // disableOnlyCanvas keeps the GameObject and its scripts running and only stops drawing.
        if (disableOnlyCanvas) {
            canvas.enabled = false;
        } else {
            screenGameObject.SetActive(false);
        }
    }

    /// <summary>
    /// All of the implentations of actions that should be taken when screen is activated goes here.
    /// </summary>
    protected virtual void ActionsOnActivation() {
        if (dependingGameObject && !dependingGameObject.activeInHierarchy) {
            dependingGameObject.SetActive(true);
        }
        if (dependingCanvas && !dependingCanvas.enabled) {
            dependingCanvas.enabled = true;
        }
    }

    /// <summary>
    /// All of the implentation of actions that should be taken when screen is desactivated goes here.
    /// </summary>
    protected virtual void ActionsOnDeactivation() {
        if (dependingGameObject && dependingGameObject.activeInHierarchy) {
            dependingGameObject.SetActive(false);
        }
        if (dependingCanvas && dependingCanvas.enabled) {
            dependingCanvas.enabled = false;
        }
    }

    protected virtual void FindComponents() {
        canvas = GetComponent<Canvas>();
        canvasGroup = GetComponent<CanvasGroup>();
        // Prefers the game manager and falls back to the menu manager when none is found.
        uiManager = ObjectFinder.GetGameManager();
        if (uiManager == null) {
            uiManager = ObjectFinder.GetMenuManager();
        }

        screenGameObject = gameObject;

        // Starts transparent so nothing shows before the first activation fade.
        canvasGroup.alpha = 0f;

        StartCoroutine(DisableWithDelay());

        if (dependingGameObject && dependingGameObject.activeInHierarchy) {
            dependingGameObject.SetActive(false);
        }
        if (dependingCanvas && dependingCanvas.enabled) {
            dependingCanvas.enabled = false;
        }
    }

    protected IEnumerator DisableWithDelay() {
        yield return null; // to wait for one frame to make sure all of the scripts initialized themselves

        // From here the screen counts as inactive, so the next ActivateScreen call goes ahead.
        screenActivated = false;

        if (disableOnlyCanvas) {
            canvas.enabled = false;
        } else {
            screenGameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Disabling mid-fade stops the fade and leaves alpha at its partial value.
    /// </summary>
    private void OnDisable() {
        StopAllCoroutines();
    }
}
