// Stand-in for the Unity engine: Application, SystemInfo, Screen and their enums (an Android device with nothing special about it).
using System;

namespace UnityEngine
{
	public enum RuntimePlatform { WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { English = 10 }
	public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4 }

	public static class Application
	{
		/// <summary>Frames.PersistentDataPath if the host set it, else env UNITY_PERSISTENT_DATA_PATH, else ~/.unity-player/persistent.</summary>
		public static string persistentDataPath => Frames.PersistentDataPath;
		public static string streamingAssetsPath => System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static bool isEditor => false;
		public static bool isMobilePlatform => true;
		public static bool isPlaying => true;
		/// <summary>The app's version: env UNITY_APP_VERSION, else 1.0.0 (the host or a test may set it).</summary>
		public static string version { get; set; } = Environment.GetEnvironmentVariable("UNITY_APP_VERSION") is string v && v != "" ? v : "1.0.0";
		public static string productName { get; set; } = "Game";
		public static string identifier { get; set; } = "com.game.standin";
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		/// <summary>Host-settable; the network is this machine.</summary>
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate { get; set; } = -1;
		public static bool genuineCheckAvailable { get; set; }
		public static bool genuine => false;
		public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
		public static void Quit() { Debug.Log("Application.Quit"); Frames.QuitRequested = true; }
	}

	public static class SystemInfo
	{
		public static string deviceModel => "Stand-in device";
		public static string graphicsDeviceName => "None";
		public static string graphicsDeviceVendor => "None";
		public static string graphicsDeviceVersion => "None";
		public static Rendering.GraphicsDeviceType graphicsDeviceType => Rendering.GraphicsDeviceType.Null;
		public static int graphicsMemorySize => 0;
		public static bool graphicsMultiThreaded => false;
		public static int graphicsShaderLevel => 0;
		public static int processorCount => Environment.ProcessorCount;
		public static string processorType => "Unknown";
		public static int systemMemorySize => 0;
		public static bool supportsGyroscope => false;
	}

	/// <summary>Screen size in pixels; the host may set it (default 1080×1920, portrait).</summary>
	public static class Screen
	{
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
		public static float dpi { get; set; } = 420;
	}

	public static class ScreenCapture
	{
		public static void CaptureScreenshot(string filename) { }
	}
}

namespace UnityEngine.Rendering
{
	public enum GraphicsDeviceType { Null = 4 }
}
