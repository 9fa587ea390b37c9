/*
 * Downloads a set of bundles in parallel, one AssetBundleDownloader per bundle, and merges their
 * events into one stream. Each bundle's progress becomes overall progress, weighted by its
 * declared byte size. The loaded callbacks fill a shared result dictionary. The coroutine waits
 * until every downloader reports isDone and lets one more frame pass. It then hands back all
 * results, with an error message if any bundle came back null.
 */
using System.Collections;
using System.Collections.Generic;
using BrataRen.Framework.SceneAttach;
using UnityEngine;

namespace BrataRen.Framework.Services.AssetBundles
{
    public static class AssetBundleDownloaderFactory
    {
        private static Dictionary<string, AssetBundleDownloader> _activeDownloads = new Dictionary<string, AssetBundleDownloader>();

        /// <summary>
        /// Returns the attached coroutine so callers can yield on it.
        /// </summary>
        public static Coroutine RequestAssetBundles(HashSet<AssetMapBundle> bundleDefs, AssetBundleProgressEvent progressCallback, AssetBundlesLoadedEvent responseCallback)
        {
            return SceneAttachment.AttachCoroutine(RequestAssetBundlesCoroutine(bundleDefs, progressCallback, responseCallback));
        }

        private static IEnumerator RequestAssetBundlesCoroutine(HashSet<AssetMapBundle> bundleDefs, AssetBundleProgressEvent progressCallback, AssetBundlesLoadedEvent responseCallback)
        {
            // check cache first
            Dictionary<string, bool> isBundleCached = new Dictionary<string, bool>();
            // Starts at the number of requested bundles already cached. It is sent to the progress
            // callback in place of each bundle's cached flag.
            int numCachedBundlesInRequest = 0;
            foreach(AssetMapBundle bundleDef in bundleDefs)
            {
                bool isCached = AssetBundleUtility.IsAssetBundleCached(bundleDef.name);
                isBundleCached.Add(bundleDef.name, isCached);
                numCachedBundlesInRequest += isCached ? 1:0;
            }
            
            
            // Sum of the declared sizes of bundles whose load has ended, successfully or not;
            // totalBytes sums all requested bundles.
            ulong currentBytes = 0;
            ulong totalBytes = 0;
            float totalProgress = 0;
            bool didAnyFail = false;
			
            Dictionary<string, AssetBundle> loadedBundles = new Dictionary<string, AssetBundle>();
            
            List<AssetBundleDownloader> downloaders = new List<AssetBundleDownloader>();

            foreach(AssetMapBundle bundleDef in bundleDefs)
            {
                totalBytes += bundleDef.bytes;
                AssetBundleDownloader downloader = new AssetBundleDownloader(bundleDef);

                // These local functions capture the shared counters and this iteration's
                // bundleDef, so every downloader updates the same totals.
                void OnProgressEvent(AssetBundleProgressEventData progressEvent)
                {
                    if (progressEvent.progress >= 1 && isBundleCached[progressEvent.bundleName])
                    {
                        // A cached bundle that reaches full progress stops counting as pending
                        // from the cache.
                        numCachedBundlesInRequest--;
                    }
                    
                    // Example: bundles of 100 and 300 bytes, with the first finished and the
                    // second reporting 150 bytes, give (100 + 150) / 400 = 0.625.
                    totalProgress = (float)(currentBytes + progressEvent.bytes) / totalBytes; 
                    progressCallback?.Invoke(new AssetBundleProgressEventData(totalProgress, currentBytes + progressEvent.bytes, progressEvent.bundleName, numCachedBundlesInRequest));
                }

                void OnBundleLoaded(string bundleName, AssetBundle bundle)
                {
                    if(bundle == null) didAnyFail = true;
                    // Failed bundles are stored with a null value rather than left out.
                    loadedBundles[bundleName] = bundle;
                    currentBytes += bundleDef.bytes;
                }
                
                downloader.AddListeners(OnProgressEvent, OnBundleLoaded);
                downloader.Run();
                
                downloaders.Add(downloader);
            }

			// hold while we request these downloaders sit
            foreach(AssetBundleDownloader downloader in downloaders)
            {
                while(!downloader.isDone) yield return null;
            }

            // give the downloaders a chance to do their clean up work post-callback
            yield return null;
            
            // The error string is null only when no bundle came back null.
            responseCallback?.Invoke(loadedBundles, didAnyFail ? "failed to download some or all asset bundles" : null);
        }
    }
}
