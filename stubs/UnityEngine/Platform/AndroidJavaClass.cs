// Stand-in for UnityEngine's AndroidJavaClass (no Java VM here: constructing one throws).
namespace UnityEngine
{
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
