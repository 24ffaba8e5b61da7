// Stand-in for PUN classic's PhotonPlayer (a player in a room, with custom properties).
using ExitGames.Client.Photon;

public class PhotonPlayer
{
    private int actorId;
    private string nickName;
    private readonly Hashtable customProperties = new Hashtable();

    internal PhotonPlayer(int actorId, string nickName)
    {
        this.actorId = actorId;
        this.nickName = nickName;
    }

    /// <summary>Actor number in the current room; -1 outside a room.</summary>
    public int ID
    {
        get { return actorId; }
        internal set { actorId = value; }
    }

    public string NickName
    {
        get { return nickName; }
        set { nickName = value ?? string.Empty; }
    }

    public Hashtable CustomProperties { get { return customProperties; } }

    /// <summary>Merges the given properties; a null value removes its key. Applied at once: the cloud is in-process.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null)
        {
            return;
        }
        foreach (var entry in propertiesToSet)
        {
            if (entry.Value == null)
            {
                customProperties.Remove(entry.Key);
            }
            else
            {
                customProperties[entry.Key] = entry.Value;
            }
        }
    }
}
