using System;
using System.Collections.Generic;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using BrataRen.MergeDragons;
using BrataRen.VelteNor;

namespace BrataRen.Framework.ServiceUtils
{
    /// <summary>
    /// Bundles are the premium currency packs of the catalog that carry items; the starter pack bundle is the
    /// "starter_pack" pack. A bundle's state is kept in the database under its ID, its countdown in the timer service.
    /// </summary>
    public class BundleService : AbstractService, IBundleService
    {
        private const double BUNDLE_TIMER_SECONDS = 24 * 60 * 60;

        [ServiceDependency(typeof(IPersistencyService))]
        private IPersistencyService persistencyService;

        [ServiceDependency(typeof(ITimerService))]
        private ITimerService timerService;

        private readonly Dictionary<string, BundleData> bundles = new Dictionary<string, BundleData>(StringComparer.OrdinalIgnoreCase);

        public BundleService() : base(null) { }

        public void Awake() { }

        public void Start() { }

        public void Destroy()
        {
            bundles.Clear();
        }

        public void RefreshBundleData()
        {
            bundles.Clear();
            foreach (PremiumCurrencyPackDefinition definition in PremiumCurrencyPackDefinition.Definitions)
            {
                if (definition.BundleItems == null || definition.BundleItems.Count == 0)
                {
                    continue;
                }

                BundleData bundle = new BundleData { ID = definition.UnityID, BundleItems = definition.BundleItems };
                bundle.Config.PurchaseType = definition.IsTimedBundle ? BundlePurchaseType.GEM : BundlePurchaseType.STORE;
                bundle.Config.GemCost = definition.IsTimedBundle ? (int)definition.Cost : 0;
                bundles[definition.UnityID] = bundle;
            }

            if (bundles.TryGetValue(MDConsts.BUNDLE__STARTER_PACK__PREMIUM_PACK_ID, out BundleData starterPack))
            {
                bundles[MDConsts.BUNDLE__STARTER_PACK__ID] = new BundleData { ID = MDConsts.BUNDLE__STARTER_PACK__ID, BundleItems = starterPack.BundleItems, Config = starterPack.Config };
            }

            des.Info("Loaded " + bundles.Count + " bundles.");
        }

        public BundleData GetBundle(string i_bundleID)
        {
            if (bundles.Count == 0)
            {
                RefreshBundleData();
            }

            return !string.IsNullOrEmpty(i_bundleID) && bundles.TryGetValue(i_bundleID, out BundleData bundle) ? bundle : null;
        }

        public bool IsBundlePurchasable(BundleData i_bundleData)
        {
            if (i_bundleData == null || string.IsNullOrEmpty(i_bundleData.ID))
            {
                return false;
            }

            int state = persistencyService.GetInt(i_bundleData.ID.ToLower(), (int)BundleState.NONE);
            if (state == (int)BundleState.OWNED || state == (int)BundleState.EXPIRED)
            {
                return false;
            }

            TimerData timer = timerService.GetTimer(i_bundleData.ID);
            return timer == null || timer.Status != EnumTimerStatus.EXPIRED;
        }

        public void StartBundleTimer(string i_bundleID, bool i_start)
        {
            if (timerService.GetTimer(i_bundleID) != null)
            {
                return;
            }

            timerService.AddTimer(new TimerData(i_bundleID, timerService.UtcNow(), BUNDLE_TIMER_SECONDS, false), i_start);
        }

        public void StopBundleTimer(string i_bundleID)
        {
            timerService.StopTimer(i_bundleID);
        }

        public void CreateLootContentsFromBundle(BundleData i_bundleData, DrawnObject i_drawnObject)
        {
            if (i_bundleData == null || i_bundleData.BundleItems == null || i_drawnObject == null)
            {
                return;
            }

            if (i_drawnObject.CustomLootBundle.HasLoot)
            {
                i_drawnObject.CustomLootBundle.Clear();
            }

            foreach (BundleItem item in i_bundleData.BundleItems)
            {
                if (item.Type == BundleItemType.OBJECT)
                {
                    i_drawnObject.CustomLootBundle.AddLoot(item.BundleItemID);
                }
            }
        }
    }
}
