// Stand-in for UnityEngine's AndroidJavaProxy (a C# object standing for a Java interface).
namespace UnityEngine
{
    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface) { }
    }
}
