// Stand-in for UnityEngine's AndroidJavaException (thrown by the JNI stand-ins: this is not Android).
using System;

namespace UnityEngine
{
    public sealed class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }
}
