// Stand-in for PUN classic's PhotonNetwork: real offline mode, and one client of the in-process PhotonCloud online (other clients: PhotonRemoteClient).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class PhotonNetwork
{
    /// <summary>View ids per actor: actor * MAX_VIEW_IDS + n; actor 0 is the room (scene objects).</summary>
    public const int MAX_VIEW_IDS = 1000;

    public static NetworkingPeer networkingPeer = new NetworkingPeer();

    private static bool offline;
    private static Room offlineRoom;
    private static ClientState state = ClientState.PeerCreated;
    private static Room joinedRoom;
    private static PhotonPlayer localPlayer = new PhotonPlayer(-1, string.Empty);
    private static bool messageQueueRunning = true;
    private static readonly HashSet<int> usedViewIds = new HashSet<int>();
    private static readonly List<GameObject> instantiated = new List<GameObject>();
    private static readonly List<Action> pending = new List<Action>();
    private static PhotonHandler handler;

    public static bool automaticallySyncScene { get; set; }
    /// <summary>
    /// sendRate is only stored and reset; nothing in this stub reads it. In PUN it sets how often
    /// outgoing messages are sent.
    /// </summary>
    public static int sendRate { get; set; } = 20;
    public static int sendRateOnSerialize { get; set; } = 10;

    static PhotonNetwork()
    {
        Engine.OnReset += ResetState;
    }

    private static void ResetState()
    {
        networkingPeer = new NetworkingPeer();
        offline = false;
        offlineRoom = null;
        state = ClientState.PeerCreated;
        joinedRoom = null;
        localPlayer = new PhotonPlayer(-1, string.Empty);
        messageQueueRunning = true;
        usedViewIds.Clear();
        instantiated.Clear();
        pending.Clear();
        handler = null;
        nextSerializeTime = 0f;
        automaticallySyncScene = false;
        sendRate = 20;
        sendRateOnSerialize = 10;
        PhotonCloud.Clear();
    }

    #region State

    public static bool offlineMode
    {
        get { return offline; }
        set
        {
            if (value == offline)
            {
                return;
            }
            if (value && connected)
            {
                Debug.LogError("Can't start offline mode while connected: Disconnect() first.");
                return;
            }
            offline = value;
            offlineRoom = null;
            localPlayer.ID = -1;
        }
    }

    public static bool connected
    {
        get { return offline || (state != ClientState.PeerCreated && state != ClientState.Disconnected); }
    }

    /// <summary>Connected and able to call operations (not connecting or joining).</summary>
    public static bool connectedAndReady
    {
        get { return offline || state == ClientState.ConnectedToMaster || state == ClientState.JoinedLobby || state == ClientState.Joined; }
    }

    public static ClientState connectionStateDetailed
    {
        get
        {
            if (offline)
            {
                return offlineRoom != null ? ClientState.Joined : ClientState.ConnectedToMaster;
            }
            return state;
        }
    }

    public static bool insideLobby { get { return !offline && state == ClientState.JoinedLobby; } }

    public static bool inRoom { get { return connectionStateDetailed == ClientState.Joined; } }

    public static Room room
    {
        get
        {
            if (offline)
            {
                return offlineRoom;
            }
            return state == ClientState.Joined ? joinedRoom : null;
        }
    }

    public static PhotonPlayer player { get { return localPlayer; } }

    public static bool isMasterClient
    {
        get
        {
            if (offline)
            {
                return true;
            }
            Room r = room;
            return r != null && r.masterClientId == localPlayer.ID;
        }
    }

    public static PhotonPlayer[] playerList
    {
        get
        {
            Room r = room;
            return r != null ? r.players.ToArray() : new PhotonPlayer[0];
        }
    }

    public static PhotonPlayer[] otherPlayers
    {
        get
        {
            Room r = room;
            return r != null ? r.players.FindAll(p => p != localPlayer).ToArray() : new PhotonPlayer[0];
        }
    }

    /// <summary>Network time in seconds; the in-process server shares this machine's clock.</summary>
    public static double time { get { return Time.realtimeSinceStartup; } }

    /// <summary>While false, incoming callbacks wait (used while a scene loads).</summary>
    public static bool isMessageQueueRunning
    {
        get { return messageQueueRunning; }
        set { messageQueueRunning = value; }
    }

    internal static PhotonPlayer FindPlayer(int id)
    {
        if (id == localPlayer.ID && id > 0)
        {
            return localPlayer;
        }
        Room r = room;
        return r != null ? r.GetPlayer(id) : null;
    }

    #endregion

    #region Connection, lobby and rooms

    /// <summary>
    /// gameVersion is ignored and eu is always taken as the best region. PUN keeps clients with
    /// different game versions apart and pings the regions to pick the best one.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        // The cloud picks the best region, as PUN does, and remembers it.
        PlayerPrefs.SetString("PUNCloudBestRegion", CloudRegionCode.eu.ToString());
        return Connect(CloudRegionCode.eu);
    }

    /// <summary>
    /// gameVersion is ignored here, so clients of any game version meet in the same rooms. PUN
    /// keeps them apart.
    /// </summary>
    public static bool ConnectToRegion(CloudRegionCode region, string gameVersion)
    {
        return Connect(region);
    }

    private static bool Connect(CloudRegionCode region)
    {
        if (offline)
        {
            Debug.LogWarning("Connecting ends offline mode.");
            offlineMode = false;
        }
        if (connected)
        {
            Debug.LogWarning("Connect: already connected (" + state + ").");
            return false;
        }
        if (region == CloudRegionCode.none)
        {
            Debug.LogError("Connect: no valid region.");
            state = ClientState.Disconnected;
            Enqueue(() => SendMonoMessage("OnFailedToConnectToPhoton", DisconnectCause.InvalidRegion));
            return false;
        }
        ReachMaster();
        return true;
    }

    private static void ReachMaster()
    {
        state = ClientState.ConnectingToMasterserver;
        Enqueue(() =>
        {
            state = ClientState.ConnectedToMaster;
            SendMonoMessage("OnConnectedToMaster");
        });
    }

    public static bool JoinLobby()
    {
        if (offline || state != ClientState.ConnectedToMaster)
        {
            Debug.LogError("JoinLobby: only possible when connected to the master server (" + connectionStateDetailed + ").");
            return false;
        }
        Enqueue(() =>
        {
            if (state != ClientState.ConnectedToMaster)
            {
                return;
            }
            state = ClientState.JoinedLobby;
            SendMonoMessage("OnJoinedLobby");
            SendMonoMessage("OnReceivedRoomListUpdate");
        });
        return true;
    }

    /// <summary>The lobby's room list (empty outside the lobby).</summary>
    public static RoomInfo[] GetRoomList()
    {
        return insideLobby ? PhotonCloud.GetLobbyList() : new RoomInfo[0];
    }

    internal static void RoomListChanged()
    {
        if (insideLobby)
        {
            Enqueue(() =>
            {
                if (insideLobby)
                {
                    SendMonoMessage("OnReceivedRoomListUpdate");
                }
            });
        }
    }

    public static bool CreateRoom(string roomName)
    {
        return CreateRoom(roomName, null, null);
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (offline)
        {
            if (offlineRoom != null)
            {
                Debug.LogError("CreateRoom failed: already in the offline room.");
                return false;
            }
            EnterOfflineRoom(roomName, roomOptions);
            return true;
        }
        if (!connectedAndReady || state == ClientState.Joined)
        {
            Debug.LogError("CreateRoom failed: not connected to the master server or already in a room (" + state + ").");
            return false;
        }
        state = ClientState.Joining;
        Enqueue(() =>
        {
            Room created = PhotonCloud.CreateRoom(roomName, roomOptions);
            if (created == null)
            {
                state = ClientState.ConnectedToMaster;
                SendMonoMessage("OnPhotonCreateRoomFailed", (object)new object[] { (short)32766, "A game with the specified id already exist." });
                return;
            }
            EnterRoom(created);
            SendMonoMessage("OnCreatedRoom");
            SendMonoMessage("OnJoinedRoom");
        });
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (offline)
        {
            return CreateRoom(roomName);
        }
        if (!connectedAndReady || state == ClientState.Joined)
        {
            Debug.LogError("JoinRoom failed: not connected to the master server or already in a room (" + state + ").");
            return false;
        }
        state = ClientState.Joining;
        Enqueue(() =>
        {
            Room target = PhotonCloud.FindRoom(roomName);
            object[] failure = null;
            if (target == null)
            {
                failure = new object[] { (short)32758, "Game does not exist" };
            }
            else if (!target.IsOpen)
            {
                failure = new object[] { (short)32764, "Game closed" };
            }
            else if (target.MaxPlayers > 0 && target.PlayerCount >= target.MaxPlayers)
            {
                failure = new object[] { (short)32765, "Game full" };
            }
            if (failure != null)
            {
                state = ClientState.ConnectedToMaster;
                SendMonoMessage("OnPhotonJoinRoomFailed", (object)failure);
                return;
            }
            EnterRoom(target);
            SendMonoMessage("OnJoinedRoom");
        });
        return true;
    }

    /// <summary>The room's cached events reach the joiner, in their order, as its first messages.</summary>
    private static void EnterRoom(Room target)
    {
        target.AddPlayer(localPlayer);
        joinedRoom = target;
        state = ClientState.Joined;
        foreach (CachedEvent cached in target.cache)
        {
            Enqueue(cached.replay);
        }
    }

    private static void EnterOfflineRoom(string roomName, RoomOptions roomOptions)
    {
        offlineRoom = new Room(roomName, roomOptions);
        offlineRoom.AddPlayer(localPlayer);
        SendMonoMessage("OnCreatedRoom");
        SendMonoMessage("OnJoinedRoom");
    }

    /// <summary>
    /// becomeInactive is ignored, and neither branch sends OnLeftRoom. PUN sends OnLeftRoom when a
    /// room is left, including in offline mode.
    /// </summary>
    public static bool LeaveRoom(bool becomeInactive = true)
    {
        if (offline)
        {
            if (offlineRoom == null)
            {
                Debug.LogWarning("LeaveRoom: not in the offline room.");
                return false;
            }
            offlineRoom = null;
            localPlayer.ID = -1;
            return true;
        }
        if (state != ClientState.Joined)
        {
            Debug.LogWarning("LeaveRoom: not in a room (" + state + ").");
            return false;
        }
        LeaveJoinedRoom();
        ReachMaster();
        return true;
    }

    private static void LeaveJoinedRoom()
    {
        if (joinedRoom != null)
        {
            PhotonCloud.Leave(joinedRoom, localPlayer);
            joinedRoom = null;
        }
        localPlayer.ID = -1;
    }

    /// <summary>Offline: ends offline mode at once. Online: leaves the cloud. Either way OnDisconnectedFromPhoton follows.</summary>
    public static void Disconnect()
    {
        if (offline)
        {
            offline = false;
            offlineRoom = null;
            localPlayer.ID = -1;
            state = ClientState.Disconnected;
            SendMonoMessage("OnDisconnectedFromPhoton");
            return;
        }
        if (!connected)
        {
            return;
        }
        LeaveJoinedRoom();
        state = ClientState.Disconnected;
        pending.Clear();
        Enqueue(() => SendMonoMessage("OnDisconnectedFromPhoton"));
    }

    public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
    {
        Room r = room;
        if (offline || r == null || !isMasterClient || masterClientPlayer == null || r.GetPlayer(masterClientPlayer.ID) != masterClientPlayer)
        {
            return false;
        }
        r.masterClientId = masterClientPlayer.ID;
        Enqueue(() => SendMonoMessage("OnMasterClientSwitched", masterClientPlayer));
        return true;
    }

    /// <summary>
    /// In this stub LoadLevel only loads the scene. PUN's LoadLevel also pauses
    /// isMessageQueueRunning while the scene loads. When automaticallySyncScene is set on the
    /// master client, PUN also writes the level into the room properties so that the other clients
    /// follow.
    /// </summary>
    public static void LoadLevel(string levelName)
    {
        SceneManager.LoadScene(levelName);
    }

    #endregion

    #region Networked objects

    /// <summary>
    /// The interest group is ignored here. PUN assigns the object's views to that group.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        return DoInstantiate(prefabName, position, rotation, localPlayer.ID);
    }

    /// <summary>
    /// The group and the instantiation data are both ignored here. In PUN, the data becomes the
    /// instantiationData of the new object's PhotonViews on every client.
    /// </summary>
    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (!isMasterClient)
        {
            Debug.LogError("InstantiateSceneObject(" + prefabName + ") failed: only the master client may instantiate scene objects.");
            return null;
        }
        return DoInstantiate(prefabName, position, rotation, 0);
    }

    private static GameObject DoInstantiate(string prefabName, Vector3 position, Quaternion rotation, int owner)
    {
        if (!inRoom)
        {
            Debug.LogError("Failed to instantiate " + prefabName + ": not in a room (" + connectionStateDetailed + ").");
            return null;
        }
        int[] ids = AllocateViewIDs(prefabName, owner);
        if (ids == null)
        {
            return null;
        }
        if (!offline)
        {
            joinedRoom.cache.Add(Instantiation(localPlayer.ID, prefabName, position, rotation, owner, ids));
        }
        return InstantiateWithIds(prefabName, position, rotation, owner, ids);
    }

    /// <summary>A view id for each PhotonView of the prefab; null (logged) when it is no network prefab.</summary>
    private static int[] AllocateViewIDs(string prefabName, int owner)
    {
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogError("Failed to instantiate " + prefabName + ": no such prefab in Resources.");
            return null;
        }
        PhotonView[] prefabViews = prefab.GetComponentsInChildren<PhotonView>(true);
        if (prefabViews.Length == 0)
        {
            Debug.LogError("Failed to instantiate " + prefabName + ": the prefab has no PhotonView.");
            return null;
        }

        int[] ids = new int[prefabViews.Length];
        for (int i = 0; i < ids.Length; i++)
        {
            ids[i] = AllocateViewID(owner);
        }
        return ids;
    }

    private static CachedEvent Instantiation(int sender, string prefabName, Vector3 position, Quaternion rotation, int owner, int[] ids)
    {
        return new CachedEvent { sender = sender, sceneObject = owner == 0, viewIds = ids, replay = () => InstantiateWithIds(prefabName, position, rotation, owner, ids) };
    }

    private static GameObject InstantiateWithIds(string prefabName, Vector3 position, Quaternion rotation, int owner, int[] ids)
    {
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        PhotonView[] prefabViews = prefab.GetComponentsInChildren<PhotonView>(true);
        foreach (int id in ids)
        {
            usedViewIds.Add(id);
        }

        // The ids go on the prefab while it is cloned, so that the clone's Awake already sees its identity.
        int[] oldIds = new int[prefabViews.Length];
        int[] oldOwners = new int[prefabViews.Length];
        GameObject go;
        try
        {
            for (int i = 0; i < prefabViews.Length; i++)
            {
                oldIds[i] = prefabViews[i].viewID;
                oldOwners[i] = prefabViews[i].ownerId;
                prefabViews[i].SetIdentity(ids[i], owner);
            }
            go = UnityEngine.Object.Instantiate(prefab, position, rotation);
        }
        finally
        {
            for (int i = 0; i < prefabViews.Length; i++)
            {
                prefabViews[i].SetIdentity(oldIds[i], oldOwners[i]);
            }
        }
        instantiated.Add(go);
        return go;
    }

    public static int AllocateViewID()
    {
        return AllocateViewID(localPlayer.ID);
    }

    private static int AllocateViewID(int ownerActor)
    {
        int baseId = Math.Max(ownerActor, 0) * MAX_VIEW_IDS;
        for (int n = 1; n < MAX_VIEW_IDS; n++)
        {
            int id = baseId + n;
            if (usedViewIds.Add(id))
            {
                return id;
            }
        }
        throw new InvalidOperationException("AllocateViewID: all " + (MAX_VIEW_IDS - 1) + " view ids of actor " + ownerActor + " are in use.");
    }

    internal static void RegisterViewID(int id)
    {
        if (id != 0)
        {
            usedViewIds.Add(id);
        }
    }

    public static void UnAllocateViewID(int viewID)
    {
        usedViewIds.Remove(viewID);
    }

    /// <summary>Network-destroys a GameObject: allowed to its owner and to the master client.</summary>
    public static void Destroy(GameObject targetGo)
    {
        if (targetGo == null)
        {
            Debug.LogError("PhotonNetwork.Destroy: the GameObject is null or already destroyed.");
            return;
        }
        PhotonView view = targetGo.GetComponent<PhotonView>();
        if (view == null)
        {
            Debug.LogError("PhotonNetwork.Destroy: \"" + targetGo.name + "\" has no PhotonView.");
            return;
        }
        if (!view.isMine && !isMasterClient)
        {
            Debug.LogError("PhotonNetwork.Destroy: \"" + targetGo.name + "\" is neither owned by this client nor is this client the master.");
            return;
        }
        // The room forgets the object's instantiation and buffered RPCs.
        if (!offline)
        {
            foreach (PhotonView v in targetGo.GetComponentsInChildren<PhotonView>(true))
            {
                joinedRoom.cache.RemoveAll(e => Array.IndexOf(e.viewIds, v.viewID) >= 0);
            }
        }
        instantiated.Remove(targetGo);
        UnityEngine.Object.Destroy(targetGo);
    }

    /// <summary>Destroys every networked (PhotonNetwork-instantiated) object; master client only.</summary>
    public static void DestroyAll()
    {
        if (!isMasterClient)
        {
            Debug.LogError("DestroyAll: only the master client may call this.");
            return;
        }
        foreach (GameObject go in instantiated)
        {
            if (go != null)
            {
                UnityEngine.Object.Destroy(go);
            }
        }
        instantiated.Clear();
        if (!offline)
        {
            joinedRoom.cache.Clear();
        }
    }

    #endregion

    #region Other clients of the room (PhotonRemoteClient)

    private static bool InRoom(Room r)
    {
        return !offline && state == ClientState.Joined && joinedRoom == r;
    }

    internal static void RemotePlayerConnected(Room r, PhotonPlayer newPlayer)
    {
        if (InRoom(r))
        {
            Enqueue(() => SendMonoMessage("OnPhotonPlayerConnected", newPlayer));
        }
    }

    /// <summary>The leaver's objects are destroyed; a new master hears OnMasterClientSwitched.</summary>
    internal static void RemotePlayerLeft(Room r, PhotonPlayer leaver, bool masterSwitched)
    {
        if (!InRoom(r))
        {
            return;
        }
        int leaverId = leaver.ID;
        Enqueue(() =>
        {
            foreach (GameObject go in instantiated.ToArray())
            {
                if (go == null || go.GetComponent<PhotonView>().ownerId == leaverId)
                {
                    instantiated.Remove(go);
                    if (go != null)
                    {
                        UnityEngine.Object.Destroy(go);
                    }
                }
            }
            if (masterSwitched)
            {
                SendMonoMessage("OnMasterClientSwitched", r.GetPlayer(r.masterClientId));
            }
        });
        leaver.ID = -1;
    }

    /// <summary>Another client's network instantiation: the room caches it, and the local client gets it as a message when in the room.</summary>
    internal static int RemoteInstantiate(Room r, PhotonPlayer sender, int owner, string prefabName, Vector3 position, Quaternion rotation)
    {
        int[] ids = AllocateViewIDs(prefabName, owner);
        if (ids == null)
        {
            return 0;
        }
        CachedEvent instantiation = Instantiation(sender.ID, prefabName, position, rotation, owner, ids);
        r.cache.Add(instantiation);
        RemoteMessage(r, instantiation.replay);
        return ids[0];
    }

    /// <summary>A message from another client of the room reaches the local client when it is in that room.</summary>
    internal static void RemoteMessage(Room r, Action message)
    {
        if (InRoom(r))
        {
            Enqueue(message);
        }
    }

    /// <summary>An RPC as the local client runs it: on the view of that id, if it exists here.</summary>
    internal static Action RpcMessage(int viewID, string methodName, object[] parameters)
    {
        return () =>
        {
            PhotonView view = FindView(viewID);
            if (view != null)
            {
                view.ExecuteRpc(methodName, parameters);
            }
        };
    }

    internal static Action SerializeMessage(int viewID, object[] data)
    {
        return () =>
        {
            PhotonView view = FindView(viewID);
            if (view != null)
            {
                view.Serialize(new PhotonStream(false, data));
            }
        };
    }

    private static PhotonView FindView(int viewID)
    {
        return Array.Find(UnityEngine.Object.FindObjectsOfType<PhotonView>(), v => v.viewID == viewID);
    }

    internal static void SendRpc(int viewID, string methodName, PhotonTargets target, object[] parameters)
    {
        PhotonCloud.SendRpc(joinedRoom, localPlayer, viewID, methodName, target, parameters);
    }

    private static float nextSerializeTime;

    /// <summary>While other clients are in the room, the local client's own observed views go out sendRateOnSerialize times a second.</summary>
    internal static void SerializeViews()
    {
        if (!InRoom(joinedRoom) || !messageQueueRunning || !PhotonCloud.HasRemoteClients(joinedRoom) || Time.realtimeSinceStartup < nextSerializeTime)
        {
            return;
        }
        nextSerializeTime = Time.realtimeSinceStartup + 1f / Math.Max(1, sendRateOnSerialize);
        foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>())
        {
            if (view.isMine)
            {
                PhotonStream stream = new PhotonStream(true, null);
                if (view.Serialize(stream))
                {
                    PhotonCloud.SendSerialized(joinedRoom, view.viewID, stream.ToArray());
                }
            }
        }
    }

    #endregion

    #region Callbacks

    /// <summary>Server answers arrive on a later frame, through the PhotonHandler.</summary>
    private static void Enqueue(Action action)
    {
        pending.Add(action);
        if (handler == null)
        {
            GameObject go = new GameObject("PhotonMono");
            UnityEngine.Object.DontDestroyOnLoad(go);
            handler = go.AddComponent<PhotonHandler>();
        }
    }

    internal static void DispatchPending()
    {
        if (!messageQueueRunning || pending.Count == 0)
        {
            return;
        }
        Action[] now = pending.ToArray();
        pending.Clear();
        foreach (Action action in now)
        {
            action();
        }
    }

    /// <summary>Calls the named callback on every active MonoBehaviour that declares it.</summary>
    private static void SendMonoMessage(string methodName, params object[] args)
    {
        foreach (MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
        {
            MethodInfo method = FindCallback(mb.GetType(), methodName, args.Length);
            if (method == null)
            {
                continue;
            }
            try
            {
                method.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                Engine.Errors.Add(e.InnerException);
            }
        }
    }

    private static MethodInfo FindCallback(Type type, string methodName, int argCount)
    {
        for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (m.Name == methodName && m.GetParameters().Length == argCount)
                {
                    return m;
                }
            }
        }
        return null;
    }

    #endregion
}

/// <summary>Pumps the answers of the in-process cloud once a frame.</summary>
public class PhotonHandler : MonoBehaviour
{
    private void Update()
    {
        PhotonNetwork.DispatchPending();
        PhotonNetwork.SerializeViews();
    }
}
