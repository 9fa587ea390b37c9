using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.Framework.Services.AssetBundles
{
	public delegate void AssetBundlesLoadedEvent(Dictionary<string, AssetBundle> bundles, string error);
}
