using UnityEngine;


/// <summary>
/// Holds only the key. The SetScore and GetScore player extensions read and write the score under
/// it.
/// </summary>
public class PunPlayerScores : MonoBehaviour
{
    /// <summary>This key is used in PhotonPlayer.customProperties to set the player's score.</summary>
    public const string PlayerScoreProp = "score";
}
