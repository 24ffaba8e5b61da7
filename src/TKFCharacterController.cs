using UnityEngine;

namespace TerraKnightForce
{
    /// <summary>
    /// Common base of the characters' controllers, the player's and the AI's.
    /// </summary>
    public abstract class TKFCharacterController : MonoBehaviour
    {
    }
}
