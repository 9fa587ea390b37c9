using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.Framework.Services.AssetBundles
{
	/// <summary>
	/// Loads the asset bundles that the asset map lists (with their dependencies) and the assets in them.
	/// </summary>
	public interface IAssetBundleService
	{
		bool IsReady();

		bool IsAssetBundleLoaded(string bundleName);

		bool IsAssetBundled(string assetName);

		AssetMapBundle GetBundleInfoForAsset(string assetName);

		void LoadAssetBundleAsync(string bundleName, AssetBundleProgressEvent progressCallback, AssetBundleLoadedEvent responseCallback);

		void LoadAssetBundlesAsync(List<string> bundleNames, AssetBundleProgressEvent progressCallback, AssetBundlesLoadedEvent responseCallback);

		void UnloadAllAssetBundles();

		T GetAsset<T>(string assetName) where T : UnityEngine.Object;

		void GetAssetsAsync<T>(List<string> assetNames, AssetBundleProgressEvent progressCallback, Action<Dictionary<string, T>, string> responseCallback) where T : UnityEngine.Object;
	}
}
