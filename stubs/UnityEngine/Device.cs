// Stand-in for the device side of UnityEngine: SystemInfo, Handheld (no movie is shown), WWW.EscapeURL, and the
// Android JNI classes as a small simulated device: the UnityPlayer activity, its package manager answering the
// package's versionCode and versionName from EngineHost's settings, an account manager with no Google accounts, and
// intents that are accepted and go nowhere.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceModel { get { return "StandIn Device"; } }

		public static string deviceUniqueIdentifier { get { return EngineHost.DeviceId; } }

		public static string operatingSystem { get { return "Android OS 6.0 / API-23"; } }
	}

	public enum FullScreenMovieControlMode
	{
		Hidden
	}

	public enum FullScreenMovieScalingMode
	{
		Fill
	}

	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			return false;
		}
	}

	public class WWW
	{
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
	}

	public class AndroidJavaObject
	{
		static readonly Dictionary<IntPtr, AndroidJavaObject> handles = new Dictionary<IntPtr, AndroidJavaObject>();
		internal readonly string className;
		internal readonly Dictionary<string, object> fields = new Dictionary<string, object>();
		internal readonly List<AndroidJavaObject> elements = new List<AndroidJavaObject>();

		/// <summary>
		/// The args are ignored and no Java object is made; Unity passes them to the matching Java
		/// constructor.
		/// </summary>
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }

		public IntPtr GetRawObject()
		{
			// Each call registers the object under a fresh handle, so two calls on one object give
			// different pointers; Unity returns the same raw reference each time.
			var handle = new IntPtr(handles.Count + 1);
			handles[handle] = this;
			return handle;
		}

		internal static AndroidJavaObject FromHandle(IntPtr handle) { return handles[handle]; }

		public T Get<T>(string fieldName)
		{
			object v;
			return fields.TryGetValue(fieldName, out v) ? (T)v : default(T);
		}

		public void Call(string methodName, params object[] args) { Call<object>(methodName, args); }

		public T Call<T>(string methodName, params object[] args) { return (T)Device.Call(this, methodName, args); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }

		public T GetStatic<T>(string fieldName) { return (T)Device.Call(this, fieldName, new object[0]); }

		public T CallStatic<T>(string methodName, params object[] args) { return (T)Device.Call(this, methodName, args); }
	}

	public static class AndroidJNI
	{
		public static IntPtr ExceptionOccurred() { return IntPtr.Zero; }

		public static void ExceptionClear() { }
	}

	public static class AndroidJNIHelper
	{
		public static ArrayType ConvertFromJNIArray<ArrayType>(IntPtr array)
		{
			return (ArrayType)(object)AndroidJavaObject.FromHandle(array).elements.ToArray();
		}
	}

	internal static class Device
	{
		internal static object Call(AndroidJavaObject target, string method, object[] args)
		{
			switch (target.className + "." + method)
			{
				case "com.unity3d.player.UnityPlayer.currentActivity":
					return new AndroidJavaObject("android.app.Activity");
				case "android.app.Activity.getPackageManager":
					return new AndroidJavaObject("android.content.pm.PackageManager");
				case "android.app.Activity.getPackageName":
					return EngineHost.PackageName;
				case "android.content.pm.PackageManager.getPackageInfo":
					var info = new AndroidJavaObject("android.content.pm.PackageInfo");
					info.fields["versionCode"] = EngineHost.VersionCode;
					info.fields["versionName"] = EngineHost.VersionName;
					return info;
				case "android.accounts.AccountManager.get":
					return new AndroidJavaObject("android.accounts.AccountManager");
				case "android.accounts.AccountManager.getAccountsByType":
					return new AndroidJavaObject("android.accounts.Account[]");
				default:
					// Any other call returns null, or the intent itself for an Intent target, in
					// place of running Java code.
					return target.className == "android.content.Intent" ? target : null;
			}
		}
	}
}
