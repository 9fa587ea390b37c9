using UnityEngine;

namespace BrataRen.Framework.Services.AssetBundles
{
	public delegate void AssetBundleLoadedEvent(string bundleName, AssetBundle bundle);
}
