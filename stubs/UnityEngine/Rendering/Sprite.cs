// Stand-in for UnityEngine's Sprite (an asset the game only passes around).
namespace UnityEngine
{
    public class Sprite : Object
    {
    }
}
