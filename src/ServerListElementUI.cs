/*
 * One entry in a server list: SetServerListElement stores the room name, version and password and
 * fills the labels, and SetHighlighted swaps the background and reports the selection to the
 * owning ServerListUI.
 */
using UnityEngine;

using UnityEngine.UI;

public class ServerListElementUI : MonoBehaviour 
{
    public CanvasGroup locakedCg;
    public Text customRoomNameText;
    public Text playersText;
    public Text mapText;
    public Text modeText;
    public Text difficultyText;

    public Color baseColor;
    public Color inactiveColor;
    public Color highlightedColor;
    public Image backgroundImage;
    private Color defaultColor;

    private ServerListUI serverListUI;
    [SerializeField]
    private string roomName;
    [SerializeField]
    private string version;
    [SerializeField]
    private bool versionIsOk;

    private string password;
    private bool isProtected;

    public string RoomName
    {
        get { return roomName; }
        set { roomName = value; }
    }

    public string Version
    {
        get { return version; }
        set { version = value; }
    }

    public string RoomPassword
    {
        get { return password; }
        set { password = value; }
    }

    public ServerListUI ServerListUI
    {
        set { serverListUI = value; }
    }

    public void SetServerListElement(bool gameVersionCoincides, string newRoomName, string newVersion, string newPassword, string newCustomRoomName, string newPlayers, string newMap, string newMode, string newDiff)
    {
        password = newPassword;
        // Any non-empty password marks the room as locked, which shows the lock group at full
        // alpha.
        isProtected = !string.IsNullOrEmpty(password);

        RoomName = newRoomName;
        Version = newVersion;

        // A version mismatch greys the row; this color is also what SetHighlighted(false)
        // restores, so this method must run before highlighting is cleared.
        defaultColor = !gameVersionCoincides ? inactiveColor : baseColor;
        backgroundImage.color = defaultColor;

        locakedCg.alpha = !isProtected ? 0 : 1;
        customRoomNameText.text = newCustomRoomName;
        playersText.text = newPlayers;
        // SceneLoader turns the raw map, mode and difficulty values into display titles.
        mapText.text = SceneLoader.GetSceneTitle(newMap);
        modeText.text = SceneLoader.GetGameModeTitle(newMode);
        difficultyText.text = SceneLoader.GetDifficultyTitle(newDiff);
    }

    public void SetHighlighted(bool highlighted)
    {
        if (highlighted)
        {
            backgroundImage.color = highlightedColor;
            // Requires the ServerListUI property to be assigned first, or this call dereferences
            // null.
            serverListUI.SetHighlighedElement(this);
        }
        else
        {
            backgroundImage.color = defaultColor;
        }
    }
}
