/*
 * Routes a UI button click to UIManager. Awake registers ChangeMode on the sibling Button; on each
 * click it sets the game mode when one is chosen, switches to uiType and optionally plays a click.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeModeButton : MonoBehaviour {

    public UIScreen.UIScreenType uiType;
    public PlayerSpawner.GameMode setGameMode = PlayerSpawner.GameMode.Empty;
    public bool playClickSound = true;

    UIManager uiManager;


    void Awake() {
        uiManager = ObjectFinder.GetUIManager();
        Button thisButton = GetComponent<Button>();
        thisButton.onClick.AddListener(ChangeMode);
    }

    public void ChangeMode()
    {
        // Empty means keep the current game mode and only change screens.
        if (setGameMode != PlayerSpawner.GameMode.Empty)
        {
            uiManager.GameMode = setGameMode;
        }
        uiManager.ChangeMode(uiType);
       
        if (playClickSound) {
            uiManager.clickPlay();
        }
    }
}
