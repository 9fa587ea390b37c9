using I2.Loc;
using JetBrains.Annotations;
using SRF;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using AssetBundleManager = BrataRen.MergeDragons.UI.AssetBundleManager;
using AssetBundlePath = BrataRen.MergeDragons.UI.AssetBundlePath;
using Environment = BrataRen.MergeDragons.Environment;
using IOPath = System.IO.Path;
using Logger = BrataRen.MergeDragons.Logger;
using Object = UnityEngine.Object;

namespace BrowseCdn
{
	[Serializable]
	public class AssetPlatform
	{
		public string name;
		public List<AssetVersionPointer> pointers;
		public List<AssetBundleFolder> versions;
	}

	[Serializable]
	public class AssetVersionPointer
	{
		public string name;
		public string pointer;
	}
}
