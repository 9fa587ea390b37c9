// Stand-in for the Unity engine: the Android Java bridge. No Java here: every call answers a default (an object for an object).
namespace UnityEngine
{
	public class AndroidJavaObject
	{
		public AndroidJavaObject(string className, params object[] args) { }
		static T Answer<T>() => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("java.lang.Object") : default;
		public T Call<T>(string methodName, params object[] args) => Answer<T>();
		public void Call(string methodName, params object[] args) { }
		public void CallSS(string p0, string p1) { }
		public T CallStatic<T>(string methodName, params object[] args) => Answer<T>();
		public T GetStatic<T>(string fieldName) => Answer<T>();
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
