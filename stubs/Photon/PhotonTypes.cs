// Stand-in for PUN classic's small types: targets, states, regions, stream, lobby and room options, IPunObservable.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// PUN's PhotonTargets also has MasterClient and AllBufferedViaServer; neither exists here.
/// </summary>
public enum PhotonTargets
{
    All,
    Others,
    AllBuffered,
    OthersBuffered,
    AllViaServer
}

public enum ClientState
{
    PeerCreated,
    ConnectingToMasterserver,
    ConnectedToMaster,
    JoinedLobby,
    Joining,
    Joined,
    Disconnected
}

public enum DisconnectCause
{
    InvalidRegion
}

/// <summary>
/// PUN's enum also has codes such as jp and usw, which parse to none here.
/// </summary>
public enum CloudRegionCode
{
    eu,
    us,
    sa,
    ru,
    asia,
    kr,
    au,
    @in,
    none
}

public class Region
{
    /// <summary>Region token ("eu", "us", ...) to its code; unknown tokens give none.</summary>
    public static CloudRegionCode Parse(string codeAsString)
    {
        CloudRegionCode code;
        if (!string.IsNullOrEmpty(codeAsString) && System.Enum.TryParse(codeAsString.ToLowerInvariant(), out code) && System.Enum.IsDefined(typeof(CloudRegionCode), code))
        {
            return code;
        }
        return CloudRegionCode.none;
    }
}

public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

/// <summary>Values written by the owner of an observed view and read, in order, by the others.</summary>
public class PhotonStream
{
    private readonly bool write;
    private readonly List<object> data = new List<object>();
    private int readIndex;

    public PhotonStream(bool write, object[] incomingData)
    {
        this.write = write;
        if (incomingData != null)
        {
            data.AddRange(incomingData);
        }
    }

    public bool isWriting { get { return write; } }

    public void SendNext(object obj)
    {
        if (!write)
        {
            Debug.LogError("PhotonStream: SendNext on a reading stream.");
            return;
        }
        data.Add(obj);
    }

    public object ReceiveNext()
    {
        if (write)
        {
            Debug.LogError("PhotonStream: ReceiveNext on a writing stream.");
            return null;
        }
        return readIndex < data.Count ? data[readIndex++] : null;
    }

    internal object[] ToArray()
    {
        return data.ToArray();
    }
}

/// <summary>
/// Empty here, while PUN's PhotonMessageInfo carries the sender, the timestamp and the photonView.
/// </summary>
public struct PhotonMessageInfo
{
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

public class RoomOptions
{
    public byte MaxPlayers { get; set; }
    public bool IsVisible { get; set; } = true;
    public ExitGames.Client.Photon.Hashtable CustomRoomProperties { get; set; }
    public string[] CustomRoomPropertiesForLobby { get; set; }
}

public static class Extensions
{
    public static PhotonView GetPhotonView(this GameObject go)
    {
        return go.GetComponent<PhotonView>();
    }
}
