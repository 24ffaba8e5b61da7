// Stand-in for UnityEngine's AndroidJavaObject (no Java VM here: constructing one throws).
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal static AndroidJavaException NotAndroid(string what)
        {
            return new AndroidJavaException("not Android: no Java VM for " + what);
        }

        public AndroidJavaObject(string className, params object[] args)
        {
            throw NotAndroid(className);
        }

        public void Call(string methodName, params object[] args) { throw NotAndroid(methodName); }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { throw NotAndroid(methodName); }
        public FieldType Get<FieldType>(string fieldName) { throw NotAndroid(fieldName); }
        public FieldType GetStatic<FieldType>(string fieldName) { throw NotAndroid(fieldName); }
        public IntPtr GetRawObject() { throw NotAndroid("GetRawObject"); }

        /// <summary>
        /// Dispose does nothing here; Unity's Dispose releases the Java object reference.
        /// </summary>
        public void Dispose() { }
    }
}
