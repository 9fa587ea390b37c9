using System;
using System.Collections.Generic;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.AssetBundles;
using BrataRen.Framework.Services.Database;

namespace Tests
{
	/// <summary>Loads services into the game's ServiceLocator (one per process) as the boot does, for the jobs that ask it for them.</summary>
	static class Services
	{
		public static void Load(params (Type type, IService service)[] services)
		{
			// started on the engine's main thread, as the boot starts them: their awaits resume in the frame loop
			System.Threading.SynchronizationContext.SetSynchronizationContext(UnityEngine.Frames.Sync);
			var map = new Dictionary<Type, IService>();
			foreach (var (type, service) in services) map[type] = service;
			ServiceLocator.Instance.LoadServices(map, null);
		}

		/// <summary>The key-value store (on this test's persistentDataPath), analytics and the asset bundles (the asset map
		/// from src/Resources: no bundle, every asset a resource), which most jobs reach.</summary>
		public static PersistencyService LoadCore()
		{
			var store = new PersistencyService();
			Load((typeof(IPersistencyService), store), (typeof(IAnalyticsService), new AnalyticsService()), (typeof(IAssetBundleService), new AssetBundleService()));
			if (!AssetMap.IsLoaded())
			{
				AssetBundleUtility.ForceDisableDownloads(true);
				AssetMap.Load();
				AssetBundleUtility.ForceDisableDownloads(false);
			}
			return store;
		}
	}
}
