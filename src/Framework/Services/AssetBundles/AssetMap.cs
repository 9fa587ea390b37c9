/*
 * Loads the asset map once per session and answers lookups from it: which bundles exist and which
 * bundle holds a given asset. With downloads enabled, Load starts a coroutine that asks the server
 * for the map version and downloads the map only when it is newer than both the copy persisted in
 * PlayerPrefs and the one shipped in Resources; otherwise it picks between those two. Every path
 * ends in FinalizeAssetMap, which sets the map, its asset lookup table and the Loaded state
 * together. The query methods assume that has already happened.
 */
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using System;

using UnityEngine;
using UnityEngine.Networking;

using Newtonsoft.Json;

using BrataRen.Framework.SceneAttach;

namespace BrataRen.Framework.Services.AssetBundles
{
	public static class AssetMap
	{
		private static AssetMapObject _assetMap;
		private static Dictionary<string, AssetMapBundle> _assetDictionary;
		/// <summary>
		/// Goes NotLoaded to Loading in Load and to Loaded in FinalizeAssetMap; only Reload sets it
		/// back to NotLoaded.
		/// </summary>
		private static State _loadState;

		public static bool IsLoaded()
		{
			return (_loadState == State.Loaded);
		}

		public static void Load()
		{
			// Refuses a second load while one is running or done; Reload resets the state first.
			if (_loadState != State.NotLoaded) {
				AssetBundleUtility.LogError("Trying to load asset map again! If this was intentional, use Reload() instead. Current state: " + _loadState);
				return;
			}

			_loadState = State.Loading;

			Globals.RecordKey("network", Application.internetReachability.ToString());

			if (AssetBundleUtility.IsAssetBundleDownloadEnabled()) {
				// The remote path is asynchronous, so IsLoaded stays false until the coroutine
				// finishes; the local path completes before Load returns.
				SceneAttachment.AttachCoroutine(LoadRemoteAssetMap());
			}
			else {
				LoadLocalAssetMap();
			}
		}

		public static void Reload()
		{
			_loadState = State.NotLoaded;
			_assetMap = null;
			_assetDictionary = null;
			Load();
		}

		public static long GetVersion()
		{
			// Requires a loaded map; before that _assetMap is null and this throws.
			return _assetMap.version;
		}

		/// <summary>
		/// Records where the active map came from: "C" for the cached copy, "L" for the one in
		/// Resources, "R" for the downloaded one.
		/// </summary>
		public static string VersionSource {
			get;
			set;
		}

		public static AssetMapBundle TryGetBundleInfo(string bundleName)
		{
			return _assetMap.TryGetBundleInfo(bundleName);
		}

		public static bool TryGetBundleInfoForAsset(string assetName, out AssetMapBundle bundleItem)
		{
			return _assetDictionary.TryGetValue(assetName, out bundleItem);
		}

		public static List<string> GetAssetList()
		{
			return _assetDictionary.Keys.ToList();
		}

		public static List<string> GetAllAssetBundleNames()
		{
			var bundleInfoList = _assetMap.bundles;

			return bundleInfoList.Select(b => b.name).ToList();
		}

		public static void ClearCache()
		{
			ClearCachedAssetMapJson();
		}

		private static void LoadLocalAssetMap()
		{
			var cachedMap = GetAssetMapFromCache();
			var localMap = GetAssetMapFromResources();

			LoadLocalAssetMap(cachedMap, localMap);
		}

		private static void LoadLocalAssetMap(AssetMapObject cachedMap, AssetMapObject localMap)
		{
			// On equal versions the cached map wins: cached 7 and local 7 load the cached one,
			// cached 6 and local 7 load the shipped one.
			if ((cachedMap != null) && (cachedMap.version >= localMap.version)) {
				Globals.RecordKey("asset_map_version", "C_" + cachedMap.version);
				FinalizeAssetMap(cachedMap, "C");
			}
			else {
				Globals.RecordKey("asset_map_version", "L_" + localMap.version);
				FinalizeAssetMap(localMap, "L");
			}
		}
			
		private static IEnumerator LoadRemoteAssetMap()
		{
			// Stays -1 if the version request fails or its body is not a number.
			long remoteVersion = -1;

			yield return GetAssetMapVersionFromRemote(v => remoteVersion = v);

			Globals.RecordKey("remote_assetmap_version", remoteVersion.ToString());

			var cachedMap = GetAssetMapFromCache();
			var localMap = GetAssetMapFromResources();

			// The download happens only when the remote version is positive and above both local
			// copies: remote 12, cached 10, local 11 downloads, while remote 12 with cached 12
			// uses the cached map. A null cached map makes its comparison false, so only the
			// shipped version counts.
			if ((remoteVersion <= 0) || ((cachedMap?.version >= remoteVersion) || (localMap.version >= remoteVersion))) {
				var report = string.Format(
					"Choose local assetmap over remote: remote={0}, cached={1}, local={2}",
					remoteVersion,
					cachedMap?.version,
					localMap.version
				);

				Globals.RecordLog(report);

				LoadLocalAssetMap(cachedMap, localMap);
			}
			else {
				yield return GetAssetMapFromRemote(
					remoteVersion,
					(remoteMapJSON, remoteMap) => {
						Globals.RecordKey("asset_map_version", "R_" + remoteMap.version);

						// Persisting the raw JSON makes this map the cached copy for later local
						// loads.
						SetCachedAssetMapJson(remoteMapJSON);

						FinalizeAssetMap(remoteMap, "R");
					},
					() => {
						var report = "Failed to load asset map from remote -- fallback to local";

						Globals.RecordLog(report);

						AssetBundleUtility.LogError(report);

						// Re-reads the cache and Resources instead of reusing the copies read
						// above.
						LoadLocalAssetMap();
					}
				);
			}
		}

		private enum State
		{
			NotLoaded,
			Loading,
			Loaded
		}

		private static IEnumerator GetAssetMapVersionFromRemote(Action<long> callback)
		{
			// Requests <endpoint>/version and expects the body to be a plain integer.
			using (var request = UnityWebRequest.Get(AssetBundleUtility.EndPointUrl + "/version")) {
				yield return request.SendWebRequest();

				// Only network errors are checked here; an HTTP error body that does not parse as
				// a number still ends in -1.
				if (!request.isNetworkError) {
					var version = -1L;

					if (long.TryParse(request.downloadHandler.text, out version)) {
						callback(version);
						yield break;
					}
				}
			}

			callback(-1);
		}

		private static IEnumerator GetAssetMapFromRemote(long version, Action<string, AssetMapObject> successCallback, Action failureCallback)
		{
			using (var request = UnityWebRequest.Get(AssetBundleUtility.EndPointUrl + "/" + AssetBundleUtility.GetAssetMapFilename())) {
				// The timeout is in seconds.
				request.timeout = 15;

				yield return request.SendWebRequest();

				if (!request.isNetworkError) {
					var json = request.downloadHandler.text;
					var remoteMap = DeserializeAssetMapFromJson(json);

					if (remoteMap != null) {
						successCallback(json, remoteMap);
						yield break;
					}
				}
			}

			// Reached on network errors and on JSON that fails to deserialize.
			failureCallback();
		}

		private static AssetMapObject GetAssetMapFromCache()
		{
			var json = GetCachedAssetMapJson();

			if (!string.IsNullOrEmpty(json)) {
				var map = DeserializeAssetMapFromJson(json);

				return map;
			}

			return null;
		}
			
		public static AssetMapObject GetAssetMapFromResources()
		{
			var textAsset = Resources.Load<TextAsset>(AssetBundleUtility.GetAssetMapFilenameWithoutExtension());

			if ((textAsset != null) && !string.IsNullOrEmpty(textAsset.text)) {
				var map = DeserializeAssetMapFromJson(textAsset.text);

				return map;
			}

			AssetBundleUtility.LogError("Failed to load asset map from resources: file not found.");
			return null;
		}

		private static void FinalizeAssetMap(AssetMapObject map, string source)
		{
			VersionSource = source;
			_assetMap = map;
			// The lookup table is built before the state turns Loaded, so Loaded always comes with
			// a table.
			_assetDictionary = map.CreateAssetLookupTable();
			_loadState = State.Loaded;
		}

		private static string GetAssetMapPersistenceKey()
		{
			// One key per platform suffix keeps each platform's cached map apart, e.g.
			// MD_ASSETMAP_JSON_i on iOS.
			return "MD_ASSETMAP_JSON_" + AssetBundleUtility.GetPlatformSuffix();
		}

		private static string GetCachedAssetMapJson()
		{
			// An empty string when nothing is stored, which GetAssetMapFromCache treats as no
			// cache.
			return PlayerPrefs.GetString(GetAssetMapPersistenceKey(), string.Empty);
		}

		private static void SetCachedAssetMapJson(string json)
		{
			PlayerPrefs.SetString(GetAssetMapPersistenceKey(), json);
			PlayerPrefs.Save();
		}

		private static void ClearCachedAssetMapJson()
		{
			PlayerPrefs.DeleteKey(GetAssetMapPersistenceKey());
			PlayerPrefs.Save();
		}

		private static AssetMapObject DeserializeAssetMapFromJson(string json)
		{
			// Parse errors are logged and recorded, and null is returned so callers fall back to
			// another source.
			try {
				var assetMap = JsonConvert.DeserializeObject<AssetMapObject>(json);

				return assetMap;
			}
			catch (Exception error) {
				var message = string.Format("Failed to deserialize asset map from json, error={0}, json={1}", error, json);

				AssetBundleUtility.LogError(message);
				Globals.RecordException("CorruptAssetMapJson", message, null);
				return null;
			}
		}
	}
}
