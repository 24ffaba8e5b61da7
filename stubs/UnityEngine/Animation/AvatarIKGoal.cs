// Stand-in for UnityEngine's AvatarIKGoal (the IK goals the game sets).
namespace UnityEngine
{
    public enum AvatarIKGoal
    {
        LeftHand = 2,
        RightHand = 3
    }
}
