using System;
using System.Collections.Generic;
using UnityEngine;

public class CachedBrowseCdnData : ScriptableObject
{
	public List<BrowseCdn.AssetPlatform> sandbox;
	public String timestamp_sandbox;

	public List<BrowseCdn.AssetPlatform> production;
	public String timestamp_production;
}
