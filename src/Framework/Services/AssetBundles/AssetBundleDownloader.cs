/*
 * Loads one asset bundle, either over the network or from a local streaming-assets path, using a
 * UnityWebRequest inside a coroutine attached through SceneAttachment. Run starts RequestBundle,
 * which picks the preferred source and retries it. It then falls back once to the other source,
 * waiting each frame on a flag that the inner request coroutine's callback sets. Progress events
 * reach the progress listeners throughout. isDone and hasError are set before the loaded listeners
 * receive the bundle, or null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BrataRen.Framework.SceneAttach;
using UnityEngine;
using UnityEngine.Networking;

namespace BrataRen.Framework.Services.AssetBundles
{
	public class AssetBundleDownloader
	{
		private AssetMapBundle _bundleInfo;
		/// <summary>
		/// Incremented by OnStartRequest and decremented by OnFinishRequest; isDone turns true when
		/// it reaches zero, and a failure resets it to 0.
		/// </summary>
		private int _activeRequests;
		private AssetBundleProgressEvent _progressListeners;
		private AssetBundleLoadedEvent _downloadListeners;
		
		public bool isRunning { get; private set; }
		/// <summary>
		/// AssetBundleDownloaderFactory polls this each frame; it is set in the same coroutine step
		/// that then invokes the loaded listeners.
		/// </summary>
		public bool isDone { get; private set; }
		public bool hasError { get; private set; }
		public AssetMapBundle BundleInfo => _bundleInfo;


		public AssetBundleDownloader(AssetMapBundle bundleDef)
		{
			_bundleInfo = bundleDef;
		}

		/// <summary>
		/// Null callbacks are ignored, and repeated calls combine delegates, so every added
		/// listener gets each event.
		/// </summary>
		public void AddListeners(AssetBundleProgressEvent progressCallback, AssetBundleLoadedEvent responseCallback)
		{
			if(progressCallback != null) _progressListeners += progressCallback;
			if(responseCallback != null) _downloadListeners += responseCallback;
		}

		public void Run()
		{
			isRunning = true;
			SceneAttachment.AttachCoroutine(RequestBundle());
		}

		/// <summary>
		/// True when downloading is disabled or the bundle is baked, so the local path becomes the
		/// preferred source.
		/// </summary>
		private bool ShouldLoadBundleFromLocalFile(AssetMapBundle bundleInfo)
		{
			if(!AssetBundleUtility.IsAssetBundleDownloadEnabled()) return true;
			if(AssetBundleUtility.IsAssetBundleBaked(bundleInfo)) return true;
			return false;
		}

		private IEnumerator RequestBundle()
		{
			OnStartRequest();
			AssetBundle assetBundle = null;

			// The first progress event carries zero progress and zero bytes, plus the current
			// cache state as 1 or 0.
			int isCachedInt = AssetBundleUtility.IsAssetBundleCached(_bundleInfo.name) ? 1 : 0;
			_progressListeners?.Invoke(new AssetBundleProgressEventData(0,0,_bundleInfo.name, isCachedInt));

			
			var shouldLoadBundleFromFile = ShouldLoadBundleFromLocalFile(_bundleInfo);
			
			// A local load gets one attempt and a remote load three; the post-decrement makes a
			// start of 3 run the body three times unless a bundle arrives sooner.
			int numAttempts = shouldLoadBundleFromFile ? 1:3;
			while(numAttempts-- > 0 && assetBundle == null)
			{
				// The callback sets this when the inner coroutine finishes, and this coroutine
				// polls it each frame because the inner one runs on its own.
				var isRequestDone = false;
				SceneAttachment.AttachCoroutine(RequestBundleFromRemote(_bundleInfo, bundle =>
				{
					assetBundle = bundle;
					isRequestDone = true;
				}, shouldLoadBundleFromFile));

				while(!isRequestDone)
					yield return null;
			}

			// Fallback: one attempt from the opposite source, so a remote-first bundle gets at
			// most four tries, three remote and one local.
			if(assetBundle == null)
			{
				Debug.LogError(string.Format("Failed to load bundle={0} from {1}, will try {2} instead...",
					_bundleInfo.name,
					shouldLoadBundleFromFile ? "file" : "remote",
					shouldLoadBundleFromFile ? "downloading" : "loading from file"));		// naming this variable is confusing
				
				var isRequestDone = false;
				SceneAttachment.AttachCoroutine(RequestBundleFromRemote(_bundleInfo, bundle =>
				{
					assetBundle = bundle;
					isRequestDone = true;
				}, !shouldLoadBundleFromFile));	// switcheroo

				while(!isRequestDone)
					yield return null;
			}
			
			
			bool isSuccess = assetBundle != null;

			if(!isSuccess)
			{
				AssetBundleUtility.LogError("Request failed for bundle=" + _bundleInfo.name + ", giving up.");
				OnFailRequest();
			}
			else
			{
				OnFinishRequest();
			}

			// On failure the listeners receive a null bundle.
			_downloadListeners?.Invoke(_bundleInfo.name, assetBundle);
		}
		
		/// <summary>
		/// isLocalFile picks the local streaming-assets path instead of the remote URL; callback
		/// gets null on a request error, otherwise the loaded bundle.
		/// </summary>
		private IEnumerator RequestBundleFromRemote(AssetMapBundle bundleDef, Action<AssetBundle> callback, bool isLocalFile = false)
		{
			string bundleName = bundleDef.name;
			bool bundleCached = AssetBundleUtility.IsAssetBundleCached(bundleName);
			
			string bundleUrl = !isLocalFile
				? GetRemoteUrl(bundleName)
				: GetLocalUrl(bundleName);

			Debug.Log("Requesting asset bundle from: " + bundleUrl);
			
			using(var request = UnityWebRequestAssetBundle.GetAssetBundle(bundleUrl))
			{
				// The send is not yielded on; the loop below polls request.isDone each frame and
				// emits progress meanwhile.
				request.SendWebRequest();

				while(!request.isDone)
				{
					bool bundleCachedInt = AssetBundleUtility.IsAssetBundleCached(bundleName);
					// Reported bytes are scaled by 0.66, so 1000 downloaded bytes are reported as
					// 660.
					ulong numBytes = (ulong)(request.downloadedBytes * 0.66f);
					
					// Once the bundle is seen dropping out of the cache, the flag stays false for
					// the rest of this request.
					if(bundleCached && !bundleCachedInt)
						bundleCached = false;
					
					_progressListeners?.Invoke(new AssetBundleProgressEventData(
						request.downloadProgress,
						numBytes,
						bundleName,
						bundleCached ? 1:0));
					
					yield return null;
				}

				if(request.error != null)
				{
					AssetBundleUtility.LogError(
						string.Format("Failed to request asset bundle=({0}) from url=({1}) with error={2}",
						bundleName, request.url, request.error));

					callback(null);
					// yield break leaves the using block, which disposes the request.
					yield break;
				}
				
				// note, this will block for a while if the bundle is large but not compressed, as Unity will
				// decompress it on the main thread
				
				AssetBundle bundle = DownloadHandlerAssetBundle.GetContent(request);
				
				ulong totalBytes = 0;
				
				// The final event reports the bundle's declared size from the asset map, not the
				// downloaded byte count.
				totalBytes += bundleDef.bytes;
	 			
				_progressListeners?.Invoke(new AssetBundleProgressEventData(
					request.downloadProgress,
					totalBytes,
					bundleName,
					bundleCached ? 1:0));
				
				Debug.Log(string.Format("AssetBundle={0} downloaded {1} bytes from url={2} isLocal={3}", bundleName, totalBytes, bundleUrl, isLocalFile));
				
				callback(bundle);
			}
		}

		private void OnStartRequest()
		{
			_activeRequests++;
		}
		
		
		private void OnFinishRequest()
		{
			_activeRequests--;
			if(_activeRequests <= 0) isDone = true;
		}

		private void OnFailRequest()
		{
			isDone = true;
			hasError = true;
			_activeRequests = 0;
		}
		
		private static string GetRemoteUrl(string bundleName)
		{
			// Builds EndPointUrl/version/bundleName, taking the version from AssetMap.
			return string.Format("{0}/{1}/{2}", AssetBundleUtility.EndPointUrl, AssetMap.GetVersion(), bundleName);
		}

		private static string GetLocalUrl(string bundleName)
		{
			return AssetBundleUtility.GetPathToStreamingAssetsBundle(bundleName);
		}
	}
}
