/*
 * A value type holding one progress report: a fraction, a byte count, a bundle name and a
 * remaining count, all set at once by its constructor.
 */
using UnityEngine;
using UnityEngine.Networking;

using BrataRen.Framework.SceneAttach;
using BrataRen.Framework.Core;
using BrataRen.MergeDragons;

namespace BrataRen.Framework.Services.AssetBundles
{
	public struct AssetBundleProgressEventData {
		public float progress;
		public ulong bytes;
		public string bundleName;
		public int numCachedRemaining;

		public AssetBundleProgressEventData(float p, ulong b, string n, int c)
			: this() {
			progress = p;
			bytes = b;
			bundleName = n;
			numCachedRemaining = c;
		}
	}
}
