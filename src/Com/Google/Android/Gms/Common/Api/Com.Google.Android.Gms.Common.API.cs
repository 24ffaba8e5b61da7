/*
 * Forwards Java result callbacks to managed code: each onResult overload turns its argument into
 * an R and passes it to the abstract OnResult that subclasses implement.
 */
using System;
using UnityEngine;
namespace Com.Google.Android.Gms.Common.Api
{
	public abstract class ResultCallbackProxy<R>  : global::Google.Developers.JavaInterfaceProxy, ResultCallback<R> where R : Result
	{
		const	string	CLASS_NAME = "com/google/android/gms/common/api/ResultCallback";
		public abstract void OnResult (R arg_Result_1);

		public ResultCallbackProxy()
				: base(CLASS_NAME)
		{
		}



		public void onResult (R arg_Result_1)
		{
			OnResult(arg_Result_1);
		}
		public void onResult (UnityEngine.AndroidJavaObject arg_Result_1)
		{
			IntPtr rawObj = arg_Result_1.GetRawObject ();
			// rawObj is an IntPtr, so this looks for an R constructor taking the raw pointer;
			// failing that, a parameterless R is filled from the unmanaged data at that pointer.
			System.Reflection.ConstructorInfo ctor = typeof(R).GetConstructor(new Type[] { rawObj.GetType()} );
			R managedObj;
			if (ctor != null) {
				managedObj = (R) ctor.Invoke (new object[] { rawObj });
			} else {
				ctor = typeof(R).GetConstructor(new Type[] {});
				managedObj = (R) ctor.Invoke (new object[] {});
				System.Runtime.InteropServices.Marshal.PtrToStructure (rawObj, managedObj);
			}

			OnResult (managedObj);
		}

	}

}
