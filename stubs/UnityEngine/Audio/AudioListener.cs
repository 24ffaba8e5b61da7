// Stand-in for UnityEngine's AudioListener.
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
    }
}
