/*
 * Switches between three multiplayer menu panels, and each switch leaves exactly one of them
 * active. Awake starts on the main panel. After each switch, clickPlay is called on the menu
 * manager if one was found, and the browser screen also asks the server list to fill itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerUIManager : MonoBehaviour
{
    public GameObject multiplayerUiPanelMain;
    public GameObject multiplayerUiPanelServerBrowser;
    public GameObject multiplayerUiPanelServerCreate;
    public ServerListUI serverListUi;

    private MenuManager menuManager;

    private void Awake()
    {
        LocalisationManager.Initialise(gameObject);

        multiplayerUiPanelMain.SetActive(true);
        multiplayerUiPanelServerBrowser.SetActive(false);
        multiplayerUiPanelServerCreate.SetActive(false);

        // The menu manager may not be found, so every use below is null-checked.
        menuManager = ObjectFinder.GetMenuManager();
    }

    public void ActivateMainMultiplayerScreen()
    {
        // Calling this while the main panel is already showing changes the menu to main menu UI
        // mode. The panels are still reset below either way.
        if (multiplayerUiPanelMain.activeInHierarchy && menuManager != null) menuManager.ChangeMode(UIScreen.UIScreenType.MenuMainUI);

        multiplayerUiPanelMain.SetActive(true);
        multiplayerUiPanelServerBrowser.SetActive(false);
        multiplayerUiPanelServerCreate.SetActive(false);

        if (menuManager != null) menuManager.clickPlay();
    }

    public void ActivateServerBrowserScreen()
    {
        multiplayerUiPanelMain.SetActive(false);
        multiplayerUiPanelServerBrowser.SetActive(true);
        multiplayerUiPanelServerCreate.SetActive(false);

        if (menuManager != null) menuManager.clickPlay();

        serverListUi.PopulateServerList();
    }

    public void ActivateServerCreateScreen()
    {
        multiplayerUiPanelMain.SetActive(false);
        multiplayerUiPanelServerBrowser.SetActive(false);
        multiplayerUiPanelServerCreate.SetActive(true);

        if (menuManager != null) menuManager.clickPlay();
    }

}
