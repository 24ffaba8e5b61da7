using ExitGames.Client.Photon;
using System.Collections.Generic;


/// <summary>A class to put all room-entering methods in a common signature (useful for Operation Queue).</summary>
internal class EnterRoomParams
{
    public string RoomName;
    public RoomOptions RoomOptions;
    public TypedLobby Lobby;
    public ExitGames.Client.Photon.Hashtable PlayerProperties;
    /// <summary>
    /// Defaults to true, so callers must clear it explicitly to target a non-game server.
    /// </summary>
    public bool OnGameServer = true;
    public bool CreateIfNotExists;
    public bool RejoinOnly;
    public string[] ExpectedUsers;

}
