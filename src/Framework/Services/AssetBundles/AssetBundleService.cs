/*
 * Keeps the bundles it loads in a name-to-bundle map and serves assets from them. AssetMap tells
 * it which bundle holds an asset and which bundles that bundle depends on. A bundle load expands
 * each name with its dependencies, reuses bundles already in the map and passes the rest to
 * AssetBundleDownloaderFactory, recording the successes. The synchronous asset methods need the
 * bundle already loaded. The async ones load the needed bundles first, then pull out each asset.
 * The single-item async calls wrap the list versions and report null whenever an error string is
 * present.
 */
using System;
using System.Collections.Generic;
using Fabric.Crashlytics;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.AssetBundles;
using UnityEngine;

namespace BrataRen.Framework.Services.AssetBundles
{
	public class AssetBundleService : AbstractService, IAssetBundleService
	{
		/// <summary>
		/// Holds only bundles that loaded successfully; entries leave through UnloadAssetBundle or
		/// UnloadAllAssetBundles.
		/// </summary>
		private readonly Dictionary<string, AssetBundle> _loadedBundleMap = new Dictionary<string, AssetBundle>();

		public AssetBundleService() : base(null)
		{
		}

		public void Awake()
		{
			// nothing
		}

		public void Start()
		{
			// nothing
		}

		public void Destroy()
		{
			// nothing
		}
		
		/// <summary>
		/// Ready once AssetMap has loaded, since every lookup below goes through it.
		/// </summary>
		public bool IsReady()
		{
			return AssetMap.IsLoaded();
		}

		public bool IsAssetBundleLoaded(string bundleName)
		{
			return _loadedBundleMap.ContainsKey(bundleName);
		}

		/// <summary>
		/// True when the asset map lists the asset under some bundle, whether or not that bundle is
		/// loaded.
		/// </summary>
		public bool IsAssetBundled(string assetName)
		{
			return AssetMap.TryGetBundleInfoForAsset(assetName, out AssetMapBundle bundle);
		}

		/// <summary>
		/// Returns whatever TryGetBundleInfoForAsset leaves in the out value, ignoring its result.
		/// </summary>
		public AssetMapBundle GetBundleInfoForAsset(string assetName)
		{
			AssetMapBundle bundle;
			AssetMap.TryGetBundleInfoForAsset(assetName, out bundle);
			return bundle;
		}

		public void LoadAssetBundleAsync(string bundleName, AssetBundleProgressEvent progressCallback, AssetBundleLoadedEvent responseCallback)
		{
			List<string> names = new List<string>();
			names.Add(bundleName);
			
			// Any non-empty error, even one about another bundle in the dependency chain, gives
			// the caller a null bundle.
			LoadAssetBundlesAsync(names, progressCallback, (bundles, error) =>
			{
				AssetBundle bundle = null;

				// failed
				if(!string.IsNullOrEmpty(error))
				{
				}
				// succeeeded
				else
				{
					bundles.TryGetValue(bundleName, out bundle);
				}
				
				responseCallback?.Invoke(bundleName, bundle);
			});
		}

		public void LoadAssetBundlesAsync(List<string> bundleNames, AssetBundleProgressEvent progressCallback, AssetBundlesLoadedEvent responseCallback)
		{
			CheckIsServiceReady();
			
			// we need to gather up the dependency chain for our bundles, as well
			List<string> allNames = new List<string>();
			
			// Only the deps listed on each requested bundle are added, before that bundle and
			// without duplicates. For example, ui and hud both depending on core give [core, ui,
			// hud].
			foreach(string bundleName in bundleNames)
			{
				AssetMapBundle bundleDef = AssetMap.TryGetBundleInfo(bundleName);

				// Requested names unknown to the map are skipped here without setting didAnyFail,
				// so the unknown-bundle error below can only come from a listed dependency.
				if(bundleDef == null) continue;
				
				foreach(var dep in bundleDef.deps)
				{
					if(!allNames.Contains(dep))
						allNames.Add(dep);
				}

				if(!allNames.Contains(bundleName))
					allNames.Add(bundleName);
			}
			
			// step 1: build a list of bundles we need to download
			bool didAnyFail = false;
			
			Dictionary<string, AssetBundle> cachedBundles = new Dictionary<string, AssetBundle>();
			
			HashSet<AssetMapBundle> bundlesToDownload = new HashSet<AssetMapBundle>();
			
			foreach(string bundleName in allNames)
			{
				// Bundles already in the map are reused rather than downloaded again; a null entry
				// counts as not loaded.
				if(_loadedBundleMap.TryGetValue(bundleName, out AssetBundle bundle) && bundle != null)
				{
					cachedBundles[bundleName] = bundle;
					continue;
				}

				AssetMapBundle bundleDef = AssetMap.TryGetBundleInfo(bundleName);
				
				if(bundleDef == null)
				{
					AssetBundleUtility.LogError("Requested unknown asset bundle: " + bundleName);
					didAnyFail = true;
					continue;
				}

				bundlesToDownload.Add(bundleDef);
			}

			// With nothing to download, the callback runs synchronously, before this method
			// returns.
			if(bundlesToDownload.Count == 0)
			{
				responseCallback?.Invoke(cachedBundles, didAnyFail ? "requested unknown bundles" : null);
				return;
			}
			
			
			// step 2: download those bundles
			AssetBundleDownloaderFactory.RequestAssetBundles(bundlesToDownload, progressCallback, (bundles, error) =>
			{
				// Example: a download error plus an unknown bundle gives "failed to download some
				// or all asset bundles, requested unknown bundles".
				if(didAnyFail) error = string.Format("{0}{1}", !string.IsNullOrEmpty(error) ? error + ", " : string.Empty, "requested unknown bundles");
				
				foreach(KeyValuePair<string, AssetBundle> pair in bundles)
				{
					// Failed bundles stay out of both the result and the map, so a later call
					// requests them again.
					if(pair.Value == null) continue;

					// Crashlytics logs a bundle only the first time its name enters the map.
					if(!_loadedBundleMap.ContainsKey(pair.Key))
						Crashlytics.Log("Loaded asset bundle: " + pair.Key);
					
					cachedBundles[pair.Key] = pair.Value;
					_loadedBundleMap[pair.Key] = pair.Value;
				}

				responseCallback?.Invoke(cachedBundles, error);
			});
		}

		public void UnloadAssetBundle(string bundleName)
		{
			if(_loadedBundleMap.TryGetValue(bundleName, out AssetBundle bundle))
			{
				// Unload(false) frees the bundle but keeps assets already loaded from it in
				// memory.
				bundle.Unload(false);
				_loadedBundleMap.Remove(bundleName);
			}
		}

		public void UnloadAllAssetBundles()
		{
			// Unloads every bundle Unity has loaded, including any not recorded in the map.
			AssetBundle.UnloadAllAssetBundles(false);
			_loadedBundleMap.Clear();
		}

		/// <summary>
		/// Synchronous: the bundle must already have been loaded through this service, otherwise an
		/// error is logged and null returned.
		/// </summary>
		public T GetAsset<T>(string assetName) where T : UnityEngine.Object
		{
			CheckIsServiceReady();

			if(!AssetMap.TryGetBundleInfoForAsset(assetName, out AssetMapBundle assetInfo))
			{
				AssetBundleUtility.LogError("Asset not found in the asset map: " + assetName);
				return null;
			}
			
			if(!_loadedBundleMap.TryGetValue(assetInfo.name, out AssetBundle assetBundle))
			{
				AssetBundleUtility.LogError(string.Format("Tried to load asset={0} before loading bundle={1}", assetName, assetInfo.name));
				return null;
			}
			
			return LoadAssetFromAssetBundle<T>(assetName, assetBundle);
		}

		public Dictionary<string, T> GetAssets<T>(List<string> assetNames) where T : UnityEngine.Object
		{
			Dictionary<string, T> assets = new Dictionary<string, T>();
			
			foreach(string name in assetNames)
			{
				// Assets that fail become null entries rather than being dropped.
				assets[name] = GetAsset<T>(name);
			}

			return assets;
		}

		public void GetAssetAsync<T>(string assetName, AssetBundleProgressEvent progressCallback, Action<string, T> responseCallback) where T : UnityEngine.Object
		{
			List<string> names = new List<string>();
			names.Add(assetName);

			GetAssetsAsync<T>(names, progressCallback, (assets, error) =>
			{
				T asset = null;

				// failed
				if(!string.IsNullOrEmpty(error))
				{
				}
				// succeeeded
				else
				{
					assets.TryGetValue(assetName, out asset);
				}
				
				responseCallback?.Invoke(assetName, asset);
			});
		}

		/// <summary>
		/// Assets unknown to the map are left out of the result; known assets whose bundle failed
		/// map to null.
		/// </summary>
		public void GetAssetsAsync<T>(List<string> assetNames, AssetBundleProgressEvent progressCallback, Action<Dictionary<string, T>, string> responseCallback) where T : UnityEngine.Object
		{
			CheckIsServiceReady();

			bool didAnyFail = false;
			
			// first, we need to figure out what bundles the assets are in
			Dictionary<string, AssetMapBundle> assetMap = new Dictionary<string, AssetMapBundle>();
			List<string> bundleNames = new List<string>();
			
			foreach(string assetName in assetNames)
			{
				if(AssetMap.TryGetBundleInfoForAsset(assetName, out AssetMapBundle assetInfo))
				{
					assetMap[assetName] = assetInfo;

					// Several assets in one bundle lead to a single bundle load.
					if(!bundleNames.Contains(assetInfo.name))
						bundleNames.Add(assetInfo.name);
					
				}
				else
				{
					AssetBundleUtility.LogError("Asset not found in the asset map: " + assetName);
					didAnyFail = true;
				}
			}

			
			// now load the required bundles
			LoadAssetBundlesAsync(bundleNames, progressCallback, (loadedBundles, error) =>
			{
				if(didAnyFail) error = string.Format("{0}{1}", !string.IsNullOrEmpty(error) ? error + ", " : string.Empty, "requested unknown assets");
				
				Dictionary<string, T> assets = new Dictionary<string, T>();
				
				foreach(KeyValuePair<string, AssetMapBundle> pair in assetMap)
				{
					T asset = null;
					if(loadedBundles.TryGetValue(pair.Value.name, out AssetBundle bundle))
					{
						asset = LoadAssetFromAssetBundle<T>(pair.Key, bundle);
					}

					assets[pair.Key] = asset;
				}
				
				responseCallback?.Invoke(assets, error);
			});
		}

		private T LoadAssetFromAssetBundle<T>(string assetName, AssetBundle bundle) where T : UnityEngine.Object
		{
			// A null bundle gives null without logging, while a missing asset inside a loaded
			// bundle is logged.
			if(bundle == null) return null;
			
			T asset = bundle.LoadAsset<T>(assetName);

			if(asset == null)
			{
				AssetBundleUtility.LogError(string.Format("Asset bundle={0} appears to have loaded correctly but it failed to load asset={1}", bundle.name, assetName));
				return null;
			}

			return asset;
		}

		private void CheckIsServiceReady()
		{
		}
	}
}
