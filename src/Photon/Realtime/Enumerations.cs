namespace Photon.Realtime
{
    /// <summary>
    /// Available logging levels.
    /// </summary>
    public enum PhotonLogLevel
    {
        /// <summary>Logs errors only.</summary>
        ErrorsOnly = 0,
        /// <summary>Logs informational messages too.</summary>
        Informational = 1,
        /// <summary>Logs everything.</summary>
        Full = 2,
    }

    /// <summary>
    /// Lobby types available. For use in OpJoinLobby or Connect methods of LoadbalancingPeer.
    /// </summary>
    public enum LobbyType : byte
    {
        /// <summary>
        /// Only 0, 2 and 3 are defined. Casting 1 gives an unnamed LobbyType value.
        /// </summary>
        Default = 0,

        SqlLobby = 2,

        AsyncRandomLobby = 3,
    }

    /// <summary>
    /// OpJoinRandomRoom Variants: how a random room gets picked.
    /// </summary>
    public enum MatchmakingMode : byte
    {
        FillRoom = 0,
        SerialMatching = 1,
        RandomMatching = 2,
    }

    /// <summary>
    /// Encryption mode.
    /// </summary>
    public enum EncryptionMode
    {
        PayloadEncryption = 0,
        /// <summary>
        /// The explicit values leave a gap, so don't assume the modes are consecutive.
        /// </summary>
        DatagramEncryption = 10
    }

    /// <summary>
    /// Connection states of a client.
    /// </summary>
    public enum ConnectionState
    {
        /// <summary>
        /// With no explicit values, members number 0 to 4 in declaration order, so reordering them
        /// changes their numbers.
        /// </summary>
        Disconnected,
        Connecting,
        Connected,
        Disconnecting,
        InitializingApplication,
    }

    /// <summary>
    /// Options for authentication modes.
    /// </summary>
    public enum AuthModeOption
    {
        Auth,

        AuthOnce,

        AuthOnceWss
    }

    /// <summary>
    /// Kinds of room joining.
    /// </summary>
    internal enum JoinType
    {
        /// <summary>
        /// Explicit values keep each join kind's number fixed.
        /// </summary>
        CreateRoom = 0,
        JoinRoom = 1,
        JoinRandomRoom = 2,
        JoinOrCreateRoom = 3,
    }
}
