// Stand-in for UnityEngine.RectTransform's declaration (the UI part adds its members).
namespace UnityEngine
{
    public partial class RectTransform : Transform { }
}
