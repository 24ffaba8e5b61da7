// Stand-in for UnityEngine's ForceMode (the modes the game applies).
namespace UnityEngine
{
    public enum ForceMode
    {
        Impulse = 1,
        Acceleration = 5
    }
}
