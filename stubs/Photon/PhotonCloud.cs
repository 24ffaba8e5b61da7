// Stand-in for the Photon cloud (master and game servers): an in-process room list, no sockets, no addresses.
using System.Collections.Generic;

public static class PhotonCloud
{
    private static readonly List<Room> rooms = new List<Room>();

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
    }
}
