namespace BrowseCdn
{
	// This script is used with the AssetBundle Browser editor tool.
	// Allows for viewing the assetbundles that have been built and stored on CDN.
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// Serializable so Unity can fill these public fields by name; renaming a field loses its data.
	/// </summary>
	[System.Serializable]
	public class AssetBundleFolder
	{
		public string name;
		public List<AssetBundleFile> files;
	}
	[System.Serializable]
	public class AssetBundleFile
	{
		public string name;
		public int bytes;
		public string timestamp;
	}
}
