namespace SolneDex.Advertisement
{
	using System;
	using UnityEngine;

	//Android Util

	public static class AndroidUtility
	{
		/// <summary>
		/// Returns default(RetType) off Android or when the Java call throws, so callers cannot
		/// tell a failure from a real default result.
		/// </summary>
		public static RetType CallRetStatic<RetType>(string className, string methodName, params object[] args)
		{
			RetType retVal = default(RetType);
			// Check if we're on the right platform at the moment
			if (Application.platform != RuntimePlatform.Android)
			{
				return retVal;
			}

			try
			{
				AndroidJavaObject bridge = new AndroidJavaObject(className);
				return bridge.CallStatic<RetType>(methodName, args);
			}
			catch (Exception ex)
			{
				Debug.LogWarning("CallRetStatic:============>" + ex.Message);
			}
			return retVal;
		}

		/// <summary>
		/// Runs the static method later on the Android UI thread and returns at once.
		/// </summary>
		public static void CallStatic(string className, string methodName, params object[] args)
		{
			// Check if we're on the right platform at the moment
			if (Application.platform != RuntimePlatform.Android)
			{
				return;
			}

			Debug.Log("AN: Using proxy for class: " + className + " method:" + methodName);
			// Use the Java class call to produce a call on the native side				
			try {
				AndroidJavaObject bridge = new AndroidJavaObject (className);
				AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");

				// This catch does not cover exceptions thrown inside the runnable, because the
				// runnable runs after this method returns.
				activity.Call("runOnUiThread", new AndroidJavaRunnable(() => {
					bridge.CallStatic(methodName, args);
				}));
			} catch (Exception e) {
				Debug.LogWarning (e.Message);
			}
		}

		/// <summary>
		/// Calls a method on the given Java object on the Android UI thread.
		/// </summary>
		public static void Call(AndroidJavaObject bridge, string methodName, params object[] args)
		{
			// Check if we're on the right platform at the moment
			if (Application.platform != RuntimePlatform.Android)
			{
				return;
			}
			// As in CallStatic, only setup errors are caught here, not errors from the deferred
			// call.
			try {
				AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");

				activity.Call("runOnUiThread", new AndroidJavaRunnable(() => {
					bridge.Call(methodName, args);
				}));
			} catch (Exception e) {
				Debug.LogWarning (e.Message);
			}
		}
	}
}
