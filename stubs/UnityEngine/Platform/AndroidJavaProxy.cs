// Stand-in for UnityEngine's AndroidJavaProxy (a C# object standing for a Java interface).
namespace UnityEngine
{
    public class AndroidJavaProxy
    {
        public readonly string javaInterface;

        public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }
    }
}
