/*
 * Cloud service that checks Nakama authentication and its input before handing uploads and
 * downloads to a storage API built in Awake, so Awake must run before either call.
 */
using Nakama;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrataRen.MergeDragons.BrataRen.Friends
{
	public class GGNakamaCloudService : ICloudService, global::BrataRen.Framework.Services.IService
	{
		private GGNakamaSessionApi _sessionApi;
		private GGNakamaStorageApi _storageApi;
		private bool _isDirty;
		private Dictionary<string, string> _lastData;

		public GGNakamaCloudService(GGNakamaSessionApi sessionApi)
		{
			_sessionApi = sessionApi;
		}

		public void Awake()
		{
			_storageApi = new GGNakamaStorageApi(_sessionApi);
		}

		public void Start()
		{
		}

		public void Destroy()
		{
		}

		public async Task<bool> Upload(Dictionary<string, string> data)
		{
			if (!_sessionApi.isAuthenticated)
			{
				return false;
			}
			if (data == null)
			{
				return false;
			}
			// An empty dictionary counts as success without contacting the server, while null data
			// or no session returns false.
			if (data.Count == 0)
			{
				return true;
			}
			return await _storageApi.Upload(data);
		}

		public async Task<Dictionary<string, string>> Download(params string[] keys)
		{
			if (!_sessionApi.isAuthenticated)
			{
				return null;
			}
			// Null covers both no session and no keys, so callers cannot tell them apart.
			if (keys == null || keys.Length == 0)
			{
				return null;
			}
			return await _storageApi.Download(keys);
		}
	}
}
