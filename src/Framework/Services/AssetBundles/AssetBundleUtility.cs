/*
 * Holds the process-wide settings and helpers the asset bundle code shares: the target platform,
 * the file and URL names derived from it, whether downloads may run, byte totals and cache checks
 * against the loaded asset map, and which bundles ship inside the app. The platform is either set
 * once or auto-detected on first read, and every name helper goes through GetAssetBundlePlatform,
 * so the platform feeds the map filename, the server endpoint and the persisted map key. Several
 * results are computed once and kept in static fields for the rest of the session. AssetMapObject
 * and AssetMapBundle are the deserialized shape of the asset map JSON.
 */
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System;
using System.IO;

using UnityEngine;

using BrataRen.Framework.Context;
using BrataRen.MergeDragons;

namespace BrataRen.Framework.Services.AssetBundles
{
	public static class AssetBundleUtility
	{
		/// <summary>
		/// Undefined means not yet chosen; it is replaced by SetAssetBundlePlatform or by
		/// auto-detection on the first GetAssetBundlePlatform call.
		/// </summary>
		private static AssetBundlePlatform CurrentPlatform = AssetBundlePlatform.Undefined;

		public static void SetAssetBundlePlatform(AssetBundlePlatform platform)
		{
			// A second set is reported as an error but still overwrites the value, so names cached
			// earlier, such as EndPointUrl, keep the old platform.
			if (CurrentPlatform != AssetBundlePlatform.Undefined) {
				LogError("Setting asset bundle platform to " + platform + ", but it was already defined as " + CurrentPlatform);
			}

			CurrentPlatform = platform;

			LogWarning("Set asset bundle platform: " + CurrentPlatform);
		}

		public static AssetBundlePlatform GetAssetBundlePlatform()
		{
			// If auto-detection itself yields Undefined, the field stays Undefined and the next
			// call detects and logs again.
			if (CurrentPlatform == AssetBundlePlatform.Undefined) {
				CurrentPlatform = AutoDetectCurrentPlatform();
				LogWarning("Auto-detected asset bundle platform: " + CurrentPlatform);
			}

			return CurrentPlatform;
		}

		private static AssetBundlePlatform AutoDetectCurrentPlatform()
		{
			// Only Android and iPhone players map to a platform; Amazon can be chosen only through
			// SetAssetBundlePlatform.
			switch (Application.platform) {
			case RuntimePlatform.Android:
				return AssetBundlePlatform.Android;

			case RuntimePlatform.IPhonePlayer:
				return AssetBundlePlatform.iOS;
			}

			LogError("Unsupported asset bundle platform: " + Application.platform);
			return AssetBundlePlatform.Undefined;
		}
			
		private const string ASSET_MAP = "assetmap";
		private const string ASSET_MAP_EXT = ".json"; 

		private const string BakedBundleListFilename = "include_bundles";

		public static string GetAssetMapFilename()
		{
			// For example, on Android the suffix is "a", giving "assetmap_a.json".
			return string.Format("{0}_{1}{2}", ASSET_MAP, GetPlatformSuffix(), ASSET_MAP_EXT);
		}

		public static string GetAssetMapFilenameWithoutExtension()
		{
			return string.Format("{0}_{1}", ASSET_MAP, GetPlatformSuffix());
		}
			
		public static string GetPathToStreamingAssetsBundle(string bundleName)
		{
			// Bundles in StreamingAssets sit in a folder per platform name, e.g.
			// streamingAssetsPath/iOS/bundleName.
			return Path.Combine(Application.streamingAssetsPath, GetPlatformName(), bundleName);
		}

		public static string GetPlatformName()
		{
			AssetBundlePlatform currentPlatform = GetAssetBundlePlatform();

			switch (currentPlatform) {
			case AssetBundlePlatform.Android:
				return "Android";

			case AssetBundlePlatform.Amazon:
				return "Amazon";

			case AssetBundlePlatform.iOS:
				return "iOS";
			}

			LogError("Unsupported asset bundle platform: " + currentPlatform);
			return null;
		}

		public static string GetPlatformSuffix()
		{
			AssetBundlePlatform currentPlatform = GetAssetBundlePlatform();

			switch (currentPlatform) {
			case AssetBundlePlatform.Android:
				return "a";

			case AssetBundlePlatform.Amazon:
				return "z";

			case AssetBundlePlatform.iOS:
				return "i";
			}

			LogError("Unsupported asset bundle platform: " + currentPlatform);
			return null;
		}

		private static string _endpointUrl;

		public static string EndPointUrl {
			get {
				// Built once and cached for the session: a context value under
				// ctx/assetbundleservice/endpointurl wins over the resolved default, then the
				// platform name is appended, so a context value "X" on Android yields "X/Android".
				// Because of the cache, later changes to the context or platform are not picked
				// up.
				if (string.IsNullOrEmpty(_endpointUrl)) {
					var endpointUrlCtx = BrataRen.Framework.Context.Context.GetInstance().GetData("ctx/assetbundleservice", "endpointurl");
					var endpointUrl = (endpointUrlCtx == null) ? BrataRen.Framework.Http.GGEnvironment.ResolveUrl("https://assetbundles.example") : (endpointUrlCtx as string);
					_endpointUrl = endpointUrl + "/" + GetPlatformName();
				}

				return _endpointUrl;
			}
		}

		private static bool _forceDisableDownloads;

		public static void ForceDisableDownloads(bool force) {
			_forceDisableDownloads = force;
		}

		public static bool IsAssetBundleDownloadEnabled()
		{
			// Checks run in order: the force-disable switch, then network reachability, then the
			// app config, where either of its two flags is enough to enable downloads.
			if (_forceDisableDownloads) {
				return false;
			}

			if (Application.internetReachability == NetworkReachability.NotReachable) {
				return false;
			}

			return MergeDragonsAppConfig.ASSET_BUNDLE_ENABLED || MergeDragonsAppConfig.IN_BUNDLE_TEST;
		}

		public static ulong GetTotalBytes(IEnumerable<string> bundleNames)
		{
			var bytesTotal = 0UL;

			foreach (var name in bundleNames) {
				// Bundles missing from the asset map add 0, so unknown names lower the total
				// instead of failing; the asset map must already be loaded.
				bytesTotal += AssetMap.TryGetBundleInfo(name)?.bytes ?? 0;
			}

			return bytesTotal;
		}

		public static ulong GetTotalBytes(IEnumerable<AssetMapBundle> bundleDefs)
		{
			var bytesTotal = 0UL;

			foreach (var item in bundleDefs) {
				// Null entries count as 0 bytes.
				bytesTotal += item?.bytes ?? 0;
			}

			return bytesTotal;
		}

		public static bool IsAssetBundleCached(string bundleName)
		{
			var bundleInfo = AssetMap.TryGetBundleInfo(bundleName);

			// Cached only when the asset map knows the bundle and Unity's cache holds that exact
			// version; the map's uint version is cast to int for the Caching API.
			return (bundleInfo != null) && Caching.IsVersionCached(bundleName, (int) bundleInfo.version);
		}

		public static void ClearCache()
		{
			// Loaded bundles are unloaded first only while playing; outside play mode just the
			// caches are cleared.
			if (Application.isPlaying) {
				LorraVex.GetAssetBundleService().UnloadAllAssetBundles();
			}

			Caching.ClearCache();
			// Also deletes the persisted asset map JSON, so the next local load uses the shipped
			// map.
			AssetMap.ClearCache();
		}

		private static string GetPathToBakedBundleList()
		{
			return Path.Combine(
				"Assets",
				"Resources",
				BakedBundleListFilename + ".txt"
			);
		}

		private static List<string> _bakedAssetBundleNames;

		public static List<string> GetBakedAssetBundleNames()
		{
			// Read once and kept in the static field, so later edits to the list file are not seen
			// this session.
			if (_bakedAssetBundleNames == null) {
				string[] lines = null;

				if (Application.isPlaying) {
					var textAsset = Resources.Load<TextAsset>(BakedBundleListFilename);

					if (textAsset != null) {
						// "\r\n" is listed first so Windows line ends split as one break instead
						// of leaving an empty entry between "\r" and "\n".
						lines = textAsset.text.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
					}
				}
				else {
					// Outside play mode the list is read straight from the project folder at
					// Assets/Resources/include_bundles.txt.
					var path = GetPathToBakedBundleList();

					if (File.Exists(path)) {
						lines = File.ReadAllLines(path);
					}
				}

				if (lines == null) {
					// With no list file, PrefabDB's core bundle names are used instead.
					lines = PrefabDB.CoreAssetBundleNames.ToArray();
				}

				// Blank lines and lines starting with "#" are dropped, so the list file can hold
				// comment lines.
				_bakedAssetBundleNames = lines
					.Where(b => !string.IsNullOrEmpty(b))
					.Where(b => !b.StartsWith("#"))
					.ToList();
			}

			return _bakedAssetBundleNames;
		}

		private static AssetMapObject _bakedAssetMap;

		public static bool IsAssetBundleBaked(AssetMapBundle bundleInfo)
		{
			if ((bundleInfo == null) || string.IsNullOrEmpty(bundleInfo.name)) {
				return false;
			}

			// The shipped map is loaded lazily; if loading fails it stays null and is tried again
			// on the next call.
			if (_bakedAssetMap == null) {
				_bakedAssetMap = AssetMap.GetAssetMapFromResources();
			}

			var bakedBundleInfo = (_bakedAssetMap != null) ? _bakedAssetMap.TryGetBundleInfo(bundleInfo.name) : null;

			// Baked only if the shipped map lists the bundle with the same CRC and its name is in
			// the baked list; a CRC mismatch means the bundle differs from the shipped one.
			if (bakedBundleInfo != null && bakedBundleInfo.crc == bundleInfo.crc) {
				var names = GetBakedAssetBundleNames();

				if (names.Contains(bundleInfo.name)) {
					return true;
				}
			}

			return false;
		}

		public static void LogException(Exception error, string message)
		{
			UnityEngine.Debug.LogError(string.Format("({0}) [AssetBundleService] {1}", Time.time, message));
		}

		public static void LogError(string message)
		{
			UnityEngine.Debug.LogError(string.Format("({0}) [AssetBundleService] {1}", Time.time, message));
		}

		public static void LogWarning(string message)
		{
			UnityEngine.Debug.LogWarning(string.Format("({0}) [AssetBundleService] {1}", Time.time, message));
		}

		/// <summary>
		/// With Conditional, calls to this method are removed unless the ADHOC symbol is defined,
		/// so their arguments are not evaluated either.
		/// </summary>
		[Conditional("ADHOC")]
		public static void LogWarningAdhoc(string message)
		{
			UnityEngine.Debug.LogWarning(string.Format("({0}) [AssetBundleService] {1}", Time.time, message));
		}

		[Conditional("ADHOC")]
		public static void LogAdhoc(string message)
		{
			UnityEngine.Debug.Log(string.Format("({0}) [AssetBundleService] {1}", Time.time, message));
		}

		/// <summary>
		/// Calls are removed from builds where UNITY_EDITOR is not defined.
		/// </summary>
		[Conditional("UNITY_EDITOR")]
		public static void LogEditor(string message)
		{
			UnityEngine.Debug.Log(string.Format("({0}) [AssetBundleService] {1}", Time.time, message));
		}
	}

	public class AssetMapObject
	{
		public long version;
		public AssetMapBundle[] bundles;

		public AssetMapObject()
		{ }

		/// <summary>
		/// Linear search that returns the first bundle with exactly this name, or null.
		/// </summary>
		public AssetMapBundle TryGetBundleInfo(string bundleName)
		{
			foreach (var bundleInfo in bundles) {
				if (bundleInfo.name == bundleName) {
					return bundleInfo;
				}
			}

			return null;
		}

		/// <summary>
		/// Maps each asset to the first bundle listing it; later duplicates are skipped, so if
		/// bundles A then B both list "x", "x" resolves to A.
		/// </summary>
		public Dictionary<string, AssetMapBundle> CreateAssetLookupTable()
		{
			var lookup = new Dictionary<string, AssetMapBundle>();

			foreach (var bundle in bundles) {
				foreach (var asset in bundle.assets) {
					if (!lookup.ContainsKey(asset)) {
						lookup.Add(asset, bundle);
					}
				}
			}

			return lookup;
		}
	}

	public class AssetMapBundle
	{
		public string name;
		/// <summary>
		/// Checked against Unity's cache in IsAssetBundleCached.
		/// </summary>
		public uint version;
		/// <summary>
		/// Compared with the shipped map's CRC in IsAssetBundleBaked.
		/// </summary>
		public uint crc;
		public ulong bytes;
		public string[] assets;
		public string[] deps;

		public AssetMapBundle()
		{ }
	}
}
