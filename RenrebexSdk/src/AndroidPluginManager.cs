/*
 * Looks the current activity up once, from UnityPlayer's static currentActivity field, and keeps
 * it for every later call. Both ActivityCall overloads hand a method name and arguments to
 * AndroidJavaObject.Call, the generic one converting the result to T.
 */
using UnityEngine;

namespace Renrebex.Sdk
{
	/// <summary>
	/// Calls methods of the game's Android activity; made on first use.
	/// </summary>
	public class AndroidPluginManager
	{
		static AndroidPluginManager instance;

		readonly AndroidJavaClass ActivityClass;
		readonly AndroidJavaObject ActivityObject;

		public static AndroidPluginManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new AndroidPluginManager();
				}
				return instance;
			}
		}

		/// <summary>
		/// Private, so Instance is the only way to make one.
		/// </summary>
		AndroidPluginManager()
		{
			ActivityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			ActivityObject = ActivityClass.GetStatic<AndroidJavaObject>("currentActivity");
		}

		public void ActivityCall(string methodName, params object[] args)
		{
			// params packs the caller's arguments into one array that Call passes on.
			ActivityObject.Call(methodName, args);
		}

		public T ActivityCall<T>(string methodName, params object[] args)
		{
			return ActivityObject.Call<T>(methodName, args);
		}
	}
}
