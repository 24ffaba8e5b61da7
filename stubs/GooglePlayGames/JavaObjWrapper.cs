// Stand-in for the Google Play Games plugin's JNI wrappers (JavaObjWrapper, GoogleApiClient, Result, ResultCallback).
using System;

namespace Google.Developers
{
    /// <summary>Wraps a Java object; there is no Java VM here, so creating one fails.</summary>
    public class JavaObjWrapper
    {
        protected JavaObjWrapper()
        {
        }

        public JavaObjWrapper(IntPtr rawObject)
        {
        }

        public void CreateInstance(string clazzName, params object[] args)
        {
            throw new NotSupportedException("No Java VM: cannot create " + clazzName + ".");
        }
    }
}

namespace Com.Google.Android.Gms.Common.Api
{
    public interface Result
    {
    }

    public interface ResultCallback<R> where R : Result
    {
        void OnResult(R result);
    }

    public class GoogleApiClient : global::Google.Developers.JavaObjWrapper
    {
    }
}
