using I2.Loc;
using JetBrains.Annotations;
using SRF;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using IOPath = System.IO.Path;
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
