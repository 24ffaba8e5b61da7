// Stand-in for the Photon cloud (master and game servers): an in-process room list and other clients of a room, no sockets, no addresses.
using System.Collections.Generic;

public static class PhotonCloud
{
    private static readonly List<Room> rooms = new List<Room>();
    private static readonly List<PhotonRemoteClient> remotes = new List<PhotonRemoteClient>();

    /// <summary>Opens a room for the client whose create request it is, which joins it at once. Null when the name is taken.</summary>
    internal static Room CreateRoom(string roomName, RoomOptions options)
    {
        if (string.IsNullOrEmpty(roomName))
        {
            roomName = System.Guid.NewGuid().ToString();
        }
        if (FindRoom(roomName) != null)
        {
            return null;
        }
        Room room = new Room(roomName, options);
        rooms.Add(room);
        PhotonNetwork.RoomListChanged();
        return room;
    }

    /// <summary>Another client creates a room and joins it as its first player (its master). Null when the name is taken.</summary>
    public static PhotonRemoteClient HostRoom(string roomName, RoomOptions options, string nickName)
    {
        Room room = CreateRoom(roomName, options);
        return room != null ? JoinRemoteClient(room, nickName) : null;
    }

    internal static Room FindRoom(string roomName)
    {
        return rooms.Find(r => r.Name == roomName);
    }

    /// <summary>Another client joins the room: it gets the room's buffered RPCs, the clients inside hear of it.</summary>
    public static PhotonRemoteClient JoinRemoteClient(Room room, string nickName)
    {
        PhotonRemoteClient client = new PhotonRemoteClient(room, new PhotonPlayer(-1, nickName));
        room.AddPlayer(client.player);
        foreach (CachedEvent cached in room.cache)
        {
            if (cached.rpc != null)
            {
                client.received.Add(cached.rpc);
            }
        }
        remotes.Add(client);
        PhotonNetwork.RemotePlayerConnected(room, client.player);
        PhotonNetwork.RoomListChanged();
        return client;
    }

    /// <summary>An RPC from a client of the room reaches the other clients it targets; buffered ones wait for later joiners. Returns what the local client runs.</summary>
    internal static System.Action SendRpc(Room room, PhotonPlayer sender, int viewID, string methodName, PhotonTargets target, object[] parameters)
    {
        string rpc = methodName + "(" + string.Join(", ", parameters) + ")";
        System.Action run = PhotonNetwork.RpcMessage(viewID, methodName, parameters);
        if (target == PhotonTargets.AllBuffered || target == PhotonTargets.OthersBuffered)
        {
            room.cache.Add(new CachedEvent { sender = sender.ID, viewIds = new[] { viewID }, rpc = rpc, replay = run });
        }
        foreach (PhotonRemoteClient client in remotes)
        {
            if (client.room == room && client.player != sender)
            {
                client.received.Add(rpc);
            }
        }
        return run;
    }

    /// <summary>Observed state the sender wrote reaches the other clients of the room.</summary>
    internal static void SendSerialized(Room room, int viewID, object[] data)
    {
        foreach (PhotonRemoteClient client in remotes)
        {
            if (client.room == room)
            {
                client.serialized[viewID] = data;
            }
        }
    }

    internal static bool HasRemoteClients(Room room)
    {
        return remotes.Exists(c => c.room == room);
    }

    internal static void LeaveRemote(PhotonRemoteClient client)
    {
        remotes.Remove(client);
        int oldMaster = client.room.masterClientId;
        Leave(client.room, client.player);
        PhotonNetwork.RemotePlayerLeft(client.room, client.player, oldMaster != client.room.masterClientId);
    }

    /// <summary>The leaver's cached events go, but for its scene objects; a room closes when its last player leaves.</summary>
    internal static void Leave(Room room, PhotonPlayer player)
    {
        room.cache.RemoveAll(e => e.sender == player.ID && !e.sceneObject);
        room.RemovePlayer(player);
        if (room.PlayerCount == 0)
        {
            rooms.Remove(room);
        }
        PhotonNetwork.RoomListChanged();
    }

    /// <summary>What a client in the lobby is shown: visible rooms with their lobby-listed properties.</summary>
    public static RoomInfo[] GetLobbyList()
    {
        List<RoomInfo> list = new List<RoomInfo>();
        foreach (Room room in rooms)
        {
            if (room.IsVisible)
            {
                list.Add(new RoomInfo(room));
            }
        }
        return list.ToArray();
    }

    internal static void Clear()
    {
        rooms.Clear();
        remotes.Clear();
    }
}

/// <summary>Another client in a room of the cloud, driven by its caller: what it sent, what it received.</summary>
public class PhotonRemoteClient
{
    public readonly PhotonPlayer player;
    internal readonly Room room;
    /// <summary>RPCs that reached this client, as "Method(arg, ...)".</summary>
    public readonly List<string> received = new List<string>();
    /// <summary>The last observed state per view id that reached this client.</summary>
    public readonly Dictionary<int, object[]> serialized = new Dictionary<int, object[]>();

    internal PhotonRemoteClient(Room room, PhotonPlayer player)
    {
        this.room = room;
        this.player = player;
    }

    /// <summary>This client network-instantiates a prefab, owned by this player: the room caches it, the local client gets it with its next messages. Returns its view id.</summary>
    public int Instantiate(string prefabName, UnityEngine.Vector3 position, UnityEngine.Quaternion rotation)
    {
        return PhotonNetwork.RemoteInstantiate(room, player, player.ID, prefabName, position, rotation);
    }

    /// <summary>As master, this client instantiates a scene object: owned by the room, it stays cached when this client leaves.</summary>
    public int InstantiateSceneObject(string prefabName, UnityEngine.Vector3 position, UnityEngine.Quaternion rotation)
    {
        if (room.masterClientId != player.ID)
        {
            UnityEngine.Debug.LogError("InstantiateSceneObject(" + prefabName + ") failed: only the master client may instantiate scene objects.");
            return 0;
        }
        return PhotonNetwork.RemoteInstantiate(room, player, 0, prefabName, position, rotation);
    }

    /// <summary>This client calls an RPC on the view; the local client runs it with its next messages.</summary>
    public void Rpc(int viewID, string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonNetwork.RemoteMessage(room, PhotonCloud.SendRpc(room, player, viewID, methodName, target, parameters));
    }

    /// <summary>This client's observed state of the view; the local client reads it with its next messages.</summary>
    public void Serialize(int viewID, params object[] data)
    {
        PhotonNetwork.RemoteMessage(room, PhotonNetwork.SerializeMessage(viewID, data));
    }

    /// <summary>This client leaves: its objects go, and the master passes on if it was master.</summary>
    public void Leave()
    {
        PhotonCloud.LeaveRemote(this);
    }
}

/// <summary>An event the room keeps for clients that join later: a network instantiation or a buffered RPC.</summary>
internal class CachedEvent
{
    /// <summary>The actor that sent it.</summary>
    internal int sender;
    /// <summary>A scene object's instantiation, which the room keeps when its sender leaves.</summary>
    internal bool sceneObject;
    /// <summary>The views it makes or calls.</summary>
    internal int[] viewIds;
    /// <summary>A buffered RPC as other clients record it; null for an instantiation.</summary>
    internal string rpc;
    /// <summary>What a joining local client runs.</summary>
    internal System.Action replay;
}
