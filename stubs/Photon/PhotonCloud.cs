// Stand-in for the Photon cloud (master and game servers): an in-process room list and other clients of a room, no sockets, no addresses.
using System.Collections.Generic;

public static class PhotonCloud
{
    private static readonly List<Room> rooms = new List<Room>();
    private static readonly List<PhotonRemoteClient> remotes = new List<PhotonRemoteClient>();

    /// <summary>Opens a room, as a client's create request does (another client's room, when called directly). Null when the name is taken.</summary>
    public static Room CreateRoom(string roomName, RoomOptions options)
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

    internal static Room FindRoom(string roomName)
    {
        return rooms.Find(r => r.Name == roomName);
    }

    /// <summary>Another client joins the room: it gets the room's buffered RPCs, the clients inside hear of it.</summary>
    public static PhotonRemoteClient JoinRemoteClient(Room room, string nickName)
    {
        PhotonRemoteClient client = new PhotonRemoteClient(room, new PhotonPlayer(-1, nickName));
        room.AddPlayer(client.player);
        client.received.AddRange(room.bufferedRpcs);
        remotes.Add(client);
        PhotonNetwork.RemotePlayerConnected(room, client.player);
        PhotonNetwork.RoomListChanged();
        return client;
    }

    /// <summary>An RPC from a client of the room reaches the other clients it targets; buffered ones wait for later joiners.</summary>
    internal static void SendRpc(Room room, PhotonPlayer sender, string methodName, PhotonTargets target, object[] parameters)
    {
        string rpc = methodName + "(" + string.Join(", ", parameters) + ")";
        if (target == PhotonTargets.AllBuffered || target == PhotonTargets.OthersBuffered)
        {
            room.bufferedRpcs.Add(rpc);
        }
        foreach (PhotonRemoteClient client in remotes)
        {
            if (client.room == room && client.player != sender)
            {
                client.received.Add(rpc);
            }
        }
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

    /// <summary>An empty room closes.</summary>
    internal static void Leave(Room room, PhotonPlayer player)
    {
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

    /// <summary>This client network-instantiates a prefab; it appears at once on the local client, owned by this player.</summary>
    public UnityEngine.GameObject Instantiate(string prefabName, UnityEngine.Vector3 position, UnityEngine.Quaternion rotation)
    {
        return PhotonNetwork.RemoteInstantiate(player, prefabName, position, rotation);
    }

    /// <summary>This client calls an RPC on the view; the local client runs it with its next messages.</summary>
    public void Rpc(PhotonView view, string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonCloud.SendRpc(room, player, methodName, target, parameters);
        PhotonNetwork.RemoteRpc(room, view, methodName, parameters);
    }

    /// <summary>This client's observed state of the view; the local client reads it with its next messages.</summary>
    public void Serialize(PhotonView view, params object[] data)
    {
        PhotonNetwork.RemoteSerialize(room, view, data);
    }

    /// <summary>This client leaves: its objects go, and the master passes on if it was master.</summary>
    public void Leave()
    {
        PhotonCloud.LeaveRemote(this);
    }
}
