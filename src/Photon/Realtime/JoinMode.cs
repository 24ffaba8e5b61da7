namespace Photon.Realtime
{
    /// <summary>
    /// Room Function "Join-only or create"?
    /// </summary>
    /// <remarks>
    /// Used in field joinMode of OpJoinRoom.
    /// </remarks>
    public enum JoinMode : byte
    {
        /// <summary>Default join modus: if the room name is not known, the join fails.</summary>
        Default = 0,

        /// <summary>The room is created, unless it already exists.</summary>
        CreateIfNotExists = 1,

        /// <summary>
        /// Joins the room or rejoins it.
        /// </summary>
        JoinOrRejoin = 2,

        /// <summary>
        /// Only rejoins the room.
        /// </summary>
        RejoinOnly = 3,
    }
}
