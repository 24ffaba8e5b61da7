// Stand-in for PUN classic's RoomInfo (lobby listing entry) and Room (the room this client is in).
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class RoomInfo
{
    protected string name;
    protected byte maxPlayers;
    protected bool isOpen = true;
    protected int playerCount;
    protected Hashtable customProperties = new Hashtable();

    protected RoomInfo(string name)
    {
        this.name = name;
    }

    /// <summary>Lobby snapshot of a room: only its lobby-listed properties.</summary>
    internal RoomInfo(Room room) : this(room.Name)
    {
        maxPlayers = room.maxPlayers;
        isOpen = room.IsOpen;
        playerCount = room.PlayerCount;
        foreach (string key in room.lobbyProperties)
        {
            object value = room.CustomProperties[key];
            if (value != null)
            {
                customProperties[key] = value;
            }
        }
    }

    public string Name { get { return name; } }
    public int PlayerCount { get { return playerCount; } }
    public byte MaxPlayers { get { return maxPlayers; } }
    public bool IsOpen { get { return isOpen; } }
    public Hashtable CustomProperties { get { return customProperties; } }
}

public class Room : RoomInfo
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal readonly List<string> lobbyProperties = new List<string>();
    internal readonly List<CachedEvent> cache = new List<CachedEvent>();
    internal int masterClientId;
    internal int lastActorId;
    private bool isVisible = true;

    internal Room(string name, RoomOptions options) : base(name)
    {
        if (options != null)
        {
            maxPlayers = options.MaxPlayers;
            isVisible = options.IsVisible;
            if (options.CustomRoomProperties != null)
            {
                foreach (var entry in options.CustomRoomProperties)
                {
                    customProperties[entry.Key] = entry.Value;
                }
            }
            if (options.CustomRoomPropertiesForLobby != null)
            {
                lobbyProperties.AddRange(options.CustomRoomPropertiesForLobby);
            }
        }
    }

    /// <summary>
    /// PUN's Room lets the master client change MaxPlayers and IsOpen; here both are read-only, and
    /// the IsVisible setter only changes this local field.
    /// </summary>
    public new int MaxPlayers { get { return maxPlayers; } }

    public bool IsVisible
    {
        get { return isVisible; }
        set { isVisible = value; }
    }

    internal PhotonPlayer GetPlayer(int id)
    {
        return players.Find(p => p.ID == id);
    }

    internal void AddPlayer(PhotonPlayer player)
    {
        player.ID = ++lastActorId;
        players.Add(player);
        playerCount = players.Count;
        if (GetPlayer(masterClientId) == null)
        {
            masterClientId = player.ID;
        }
    }

    internal void RemovePlayer(PhotonPlayer player)
    {
        players.Remove(player);
        playerCount = players.Count;
        // The server hands the master role to the longest-present player left.
        if (player.ID == masterClientId && players.Count > 0)
        {
            masterClientId = players[0].ID;
        }
    }
}
