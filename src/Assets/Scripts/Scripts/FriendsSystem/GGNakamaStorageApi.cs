using Nakama;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace BrataRen.MergeDragons.BrataRen.Friends
{
	// The player's own storage objects on the Nakama server: one object per save file, readable by other players (friends look at the camp)
	public class GGNakamaStorageApi
	{
		private const string COLLECTION = "cloud_save";
		private const int PERMISSION_PUBLIC_READ = 2;
		private const int PERMISSION_OWNER_WRITE = 1;

		private GGNakamaSessionApi _sessionApi;

		public GGNakamaStorageApi(GGNakamaSessionApi sessionApi)
		{
			_sessionApi = sessionApi;
		}

		public async Task<bool> Upload(Dictionary<string, string> data)
		{
			try
			{
				IApiWriteStorageObject[] objects = data.Select(kvp => (IApiWriteStorageObject)new WriteStorageObject
				{
					Collection = COLLECTION,
					Key = kvp.Key,
					Value = JsonConvert.SerializeObject(new Dictionary<string, string> { { "data", kvp.Value } }),
					PermissionRead = PERMISSION_PUBLIC_READ,
					PermissionWrite = PERMISSION_OWNER_WRITE
				}).ToArray();
				await _sessionApi.client.WriteStorageObjectsAsync(_sessionApi.session, objects);
				return true;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return false;
			}
		}

		public async Task<Dictionary<string, string>> Download(string[] keys)
		{
			try
			{
				string userId = _sessionApi.session.UserId;
				IApiReadStorageObjectId[] ids = keys.Select(key => (IApiReadStorageObjectId)new StorageObjectId
				{
					Collection = COLLECTION,
					Key = key,
					UserId = userId
				}).ToArray();
				IApiStorageObjects result = await _sessionApi.client.ReadStorageObjectsAsync(_sessionApi.session, ids);
				var data = new Dictionary<string, string>();
				foreach (IApiStorageObject obj in result.Objects)
				{
					data[obj.Key] = JsonConvert.DeserializeObject<Dictionary<string, string>>(obj.Value)["data"];
				}
				return data;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return null;
			}
		}
	}
}
