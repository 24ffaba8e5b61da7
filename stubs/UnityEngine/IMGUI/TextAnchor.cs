// Stand-in for UnityEngine's TextAnchor (text alignment).
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0
    }
}
