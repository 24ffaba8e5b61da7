// Stand-in for UnityEngine.SocialPlatforms' ISocialPlatform (only the local user is used).
namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }
}
