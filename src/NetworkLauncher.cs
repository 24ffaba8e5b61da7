using System.Collections;
using UnityEngine;

/// <summary>
/// Lobby and matchmaking. Connects to Photon with NetworkVersion as the game version, joins the
/// lobby so PhotonNetwork.GetRoomList fills, creates and joins rooms, and after joining loads the
/// room's "map" scene. Sits on the same GameObject as ServerListUI.
/// </summary>
public class NetworkLauncher : Photon.PunBehaviour
{
    // Room properties read by ServerListUI, PlayerSpawner and MissionDataContainer.
    private const string versionKey = "version";
    private const string passwordKey = "pass";
    private const string nameKey = "name";
    private const string mapKey = "map";
    private const string modeKey = "mode";
    private const string difficultyKey = "diff";

    private static string manualRegionPrefsKey = "PUNCloudManualRegion";

    public MultiplayerUIPasswordCheck passwordCheck;

    [SerializeField]
    private string networkVersion = "1";

    // A room request waiting for the lobby: create (pendingCreate) or join by name.
    private bool pendingCreate;
    private bool pendingJoin;
    private string pendingRoomName;
    private RoomOptions pendingRoomOptions;

    // Set while this launcher asked for a room, so an offline room made elsewhere is not taken
    // for a multiplayer match.
    private bool roomRequested;

    private string selectedRoomName;

    // Set from the connect call until the master server answers or the connection fails.
    private bool connecting;

    public string NetworkVersion
    {
        get { return networkVersion; }
        set { networkVersion = value; }
    }

    private void OnEnable()
    {
        // One frame later, so ServerListUI.OnEnable on this object has set NetworkVersion.
        StartCoroutine(ConnectCor());
    }

    IEnumerator ConnectCor()
    {
        yield return null;
        Connect();
    }

    /// <summary>
    /// Leaves the offline room of the menu demo, then connects (a saved manual region wins over
    /// the best region PUN picks itself) or, when already connected, joins the lobby.
    /// </summary>
    private void Connect()
    {
        PhotonNetwork.offlineMode = false;

        if (connecting)
        {
            return;
        }

        if (PhotonNetwork.connected)
        {
            if (PhotonNetwork.connectedAndReady && !PhotonNetwork.inRoom && !PhotonNetwork.insideLobby)
            {
                PhotonNetwork.JoinLobby();
            }
            return;
        }
        connecting = true;

        string manualRegion = PlayerPrefs.GetString(manualRegionPrefsKey, string.Empty);
        if (!string.IsNullOrEmpty(manualRegion))
        {
            PhotonNetwork.ConnectToRegion(Region.Parse(manualRegion), networkVersion);
        }
        else
        {
            PhotonNetwork.ConnectUsingSettings(networkVersion);
        }
    }

    public void CreateRoom(int maxPlayers, string password, string serverName, string sceneName, string gameModeStr, string diffModeStr)
    {
        ExitGames.Client.Photon.Hashtable roomProperties = new ExitGames.Client.Photon.Hashtable();
        roomProperties[versionKey] = networkVersion;
        // ServerListUI skips rooms whose pass or name is missing, so both are never null.
        roomProperties[passwordKey] = password ?? string.Empty;
        roomProperties[nameKey] = string.IsNullOrEmpty(serverName) ? PhotonNetwork.player.NickName : serverName;
        roomProperties[mapKey] = sceneName;
        roomProperties[modeKey] = gameModeStr;
        roomProperties[difficultyKey] = diffModeStr;

        RoomOptions roomOptions = new RoomOptions()
        {
            MaxPlayers = (byte)maxPlayers,
            IsVisible = true,
            CustomRoomProperties = roomProperties,
            CustomRoomPropertiesForLobby = new string[] { versionKey, passwordKey, nameKey, mapKey, modeKey, difficultyKey }
        };

        // The shown server name may repeat, the room name may not.
        pendingRoomName = System.Guid.NewGuid().ToString("N");
        pendingRoomOptions = roomOptions;
        pendingCreate = true;
        pendingJoin = false;
        TryPendingRequest();
    }

    /// <summary>
    /// Rows of another version cannot be joined. A room with a password opens the password
    /// screen first; MultiplayerUIPasswordCheck then calls JoinRoomWithPassword.
    /// </summary>
    public void SelectRoom(string version, string roomName, string roomPassword)
    {
        if (version != networkVersion)
        {
            return;
        }
        selectedRoomName = roomName;

        if (string.IsNullOrEmpty(roomPassword))
        {
            JoinSelectedRoom();
        }
        else
        {
            passwordCheck.ActivateScreen();
            // After activation, which clears the screen's stored password.
            passwordCheck.SetPassword(roomPassword);
        }
    }

    public void JoinRoomWithPassword()
    {
        passwordCheck.DeactivateScreen();
        JoinSelectedRoom();
    }

    private void JoinSelectedRoom()
    {
        pendingRoomName = selectedRoomName;
        pendingCreate = false;
        pendingJoin = true;
        TryPendingRequest();
    }

    /// <summary>
    /// Sends the waiting request once connected to the master server; until then it waits for
    /// OnConnectedToMaster or OnJoinedLobby.
    /// </summary>
    private void TryPendingRequest()
    {
        if (!pendingCreate && !pendingJoin)
        {
            return;
        }
        if (PhotonNetwork.offlineMode || !PhotonNetwork.connectedAndReady || PhotonNetwork.inRoom)
        {
            Connect();
            return;
        }

        roomRequested = true;
        if (pendingCreate)
        {
            pendingCreate = false;
            PhotonNetwork.CreateRoom(pendingRoomName, pendingRoomOptions, TypedLobby.Default);
        }
        else
        {
            pendingJoin = false;
            PhotonNetwork.JoinRoom(pendingRoomName);
        }
    }

    public override void OnConnectedToMaster()
    {
        connecting = false;
        if (!PhotonNetwork.insideLobby)
        {
            PhotonNetwork.JoinLobby();
        }
        TryPendingRequest();
    }

    public override void OnJoinedLobby()
    {
        connecting = false;
        TryPendingRequest();
    }

    public override void OnReceivedRoomListUpdate()
    {
        ServerListUI serverListUI = GetComponent<ServerListUI>();
        if (serverListUI.isActiveAndEnabled)
        {
            serverListUI.PopulateServerList();
        }
    }

    /// <summary>
    /// Loads the room's map with its mode. The message queue stays paused until the map's
    /// PlayerSpawner starts.
    /// </summary>
    public override void OnJoinedRoom()
    {
        if (!roomRequested || PhotonNetwork.offlineMode)
        {
            return;
        }
        roomRequested = false;

        SceneData sceneData = SceneLoader.GetSceneData(PhotonNetwork.room.CustomProperties[mapKey].ToString());
        PhotonNetwork.isMessageQueueRunning = false;
        SceneLoader.LoadLevel(sceneData.sceneName, PhotonNetwork.room.CustomProperties[modeKey].ToString());
    }

    public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    {
        roomRequested = false;
        Debug.LogWarning("Create room failed: " + codeAndMsg[codeAndMsg.Length - 1]);
    }

    public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        roomRequested = false;
        Debug.LogWarning("Join room failed: " + codeAndMsg[codeAndMsg.Length - 1]);
    }

    public override void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        connecting = false;
        Debug.LogWarning("Failed to connect to Photon: " + cause);
    }

    public override void OnDisconnectedFromPhoton()
    {
        connecting = false;
        roomRequested = false;
        pendingCreate = false;
        pendingJoin = false;
    }
}
