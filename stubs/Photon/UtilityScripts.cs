// Stand-in for PUN classic's utility scripts referenced by its demo files (InputToEvent, PlayerRoomIndexing, CellTreeNode, GizmoType).
using UnityEngine;

/// <summary>Holds what the pointer last pointed at; no pointer input drives it in this port.</summary>
public class InputToEvent : MonoBehaviour
{
    public static GameObject goPointedAt { get; }
    public static Vector3 inputHitPos;
}

public class CellTreeNode
{
}

namespace ExitGames.UtilityScripts
{
    /// <summary>Index of each player in the room, in order of joining (actor number).</summary>
    public class PlayerRoomIndexing : MonoBehaviour
    {
        public static PlayerRoomIndexing instance;

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        public int GetRoomIndex(PhotonPlayer player)
        {
            PhotonPlayer[] players = PhotonNetwork.playerList;
            System.Array.Sort(players, (a, b) => a.ID.CompareTo(b.ID));
            return System.Array.IndexOf(players, player);
        }
    }
}

namespace ExitGames.Client.GUI
{
    public enum GizmoType
    {
        WireSphere,
        Sphere,
        WireCube,
        Cube
    }
}
