// Stand-in for UnityEngine's MeshRenderer.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
