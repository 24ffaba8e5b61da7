// Stand-in for UnityEngine.Rendering's ShadowCastingMode (GraphicsSettingsHelper imports this namespace).
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1
    }
}
