/// <summary>Used to store info about a friend's online state and in which room he/she is.</summary>
public class FriendInfo
{
    /// <summary>The name of the friend (for easy debugging).</summary>
    [System.Obsolete("Use UserId.")]
    public string Name { get { return UserId; } }

    /// <summary>The ID of the player (which is the name).</summary>
    public string UserId { get; protected internal set; }

    /// <summary>If the friend is online (independently from being in a room).</summary>
    public bool IsOnline { get; protected internal set; }

    /// <summary>The name of the room the friend is currently in (if for updated friends)</summary>
    public string Room { get; protected internal set; }

    /// <summary>True if the friend is in a room currently.</summary>
    public bool IsInRoom { get { return this.IsOnline && !string.IsNullOrEmpty(this.Room); } }

    public override string ToString()
    {
        // Shows "playing" when in a room, "on master" when online without a room, and "offline"
        // otherwise.
        return string.Format("{0}\t is: {1}", this.UserId, (this.IsOnline) ? ((this.IsInRoom) ? "playing" : "on master") : "offline");
    }
}
