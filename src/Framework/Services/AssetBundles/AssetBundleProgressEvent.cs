namespace BrataRen.Framework.Services.AssetBundles
{
	public delegate void AssetBundleProgressEvent(AssetBundleProgressEventData progressEvent);
}
