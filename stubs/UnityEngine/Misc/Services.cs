// Stand-in for Unity's Social (a local user signs in), the Android Java bridge (does nothing on this platform) and the Purchasing.Security namespace.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		sealed class LocalUser : ILocalUser
		{
			public string userName { get; private set; }
			public string id { get; private set; }
			public bool authenticated { get; private set; }

			/// <summary>
			/// Succeeds at once with the OS user name and an id cut from the device identifier,
			/// unlike Unity, whose local user signs in through the platform's social service.
			/// </summary>
			public void Authenticate(Action<bool> callback)
			{
				userName = Environment.UserName;
				id = "local_" + SystemInfo.deviceUniqueIdentifier.Substring(0, 16);
				authenticated = true;
				if (callback != null) callback(true);
			}
		}

		static readonly ILocalUser sLocalUser = new LocalUser();
		public static ILocalUser localUser { get { return sLocalUser; } }
	}

	public class AndroidJavaObject
	{
		public AndroidJavaObject(string className, params object[] args) { }
		public void Call(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return Inert<T>(methodName); }
		public T GetStatic<T>(string fieldName) { return Inert<T>(fieldName); }
		static T Inert<T>(string n) { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(n) : default(T); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}

namespace UnityEngine.Purchasing.Security
{
	// Only imported (Login.cs); nothing in it is used.
	internal static class Unused { }
}
