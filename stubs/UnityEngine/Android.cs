// Stand-in for the Unity engine: the Android Java bridge. No Java here: every call answers a default (an object for an object);
// the activity has no rewarded video ready, so "showRewardVideo" answers the named object VideoCallBackReward "0" (not watched).
namespace UnityEngine
{
	public class AndroidJavaObject
	{
		public AndroidJavaObject(string className, params object[] args) { }
		static T Answer<T>() => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("java.lang.Object") : default;
		public T Call<T>(string methodName, params object[] args) => Answer<T>();
		public void Call(string methodName, params object[] args) { if (args.Length == 1 && args[0] is string name) CallSS(methodName, name); }
		public void CallSS(string p0, string p1)
		{
			if (p0 != "showRewardVideo") return;
			Debug.Log("[Android] showRewardVideo: no video is ready");
			GameObject.Find(p1)?.SendMessage("VideoCallBackReward", "0", SendMessageOptions.DontRequireReceiver);
		}
		public T CallStatic<T>(string methodName, params object[] args) => Answer<T>();
		public T GetStatic<T>(string fieldName) => Answer<T>();
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
