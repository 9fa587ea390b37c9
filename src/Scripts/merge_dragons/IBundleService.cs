using BrataRen.Framework.Services;

namespace BrataRen.Framework.ServiceUtils
{
    /// <summary>
    /// The bundles (starter pack, timed bundle chests, ...): their contents, timers and whether they can still be bought.
    /// </summary>
    public interface IBundleService : IService
    {
        void RefreshBundleData();

        BundleData GetBundle(string i_bundleID);

        bool IsBundlePurchasable(BundleData i_bundleData);

        void StartBundleTimer(string i_bundleID, bool i_start);

        void StopBundleTimer(string i_bundleID);

        void CreateLootContentsFromBundle(BundleData i_bundleData, DrawnObject i_drawnObject);
    }
}
