// Stand-in for UnityEngine.SocialPlatforms' ILocalUser (sign-in state).
namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
    }
}
