namespace BrataRen.Framework.Services.AssetBundles
{
	public enum AssetBundlePlatform
	{
		Undefined,
		Android,
		iOS,
		Amazon
	}
}
