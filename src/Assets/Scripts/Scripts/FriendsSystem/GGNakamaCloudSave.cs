/*
 * Uploads the home camp and the owned dragons to cloud storage as compressed JSON. A dirty flag
 * kept in PlayerPrefs lets a pending upload survive restarts, and a static flag stops uploads from
 * overlapping.
 */
using BrataRen.MergeDragons;
using UnityEngine;

namespace BrataRen.MergeDragons.BrataRen.Friends
{
	public class GGNakamaCloudSave
	{
		private static bool _isUploading = false;

		public static bool IsDirty()
		{
			// Also false when the upload feature is off, whatever the stored flag holds.
			return MergeDragonsAppConfig.UPLOAD_CAMP_TO_NAKAMA_ENABLED && PlayerPrefs.GetInt("nakama_cloud_dirty", 0) == 1;
		}

		/// <summary>
		/// Declared async void, so callers cannot await it or see its exceptions; failures are
		/// caught and logged below.
		/// </summary>
		public static async void UploadCampAndDragons()
		{
			if(!MergeDragonsAppConfig.UPLOAD_CAMP_TO_NAKAMA_ENABLED)
			{
				// just ignore and do nothing
				return;
			}

			// wait until the camp profile has been set
			if(!LorraVex.GetFriendService().HasCampProfileBeenSet())
			{
				return;
			}

			try
			{
				if (_isUploading)
				{
					return;
				}

				// Marked dirty before any data is read, so each early return below leaves the flag
				// set.
				SetDirty(true);

				// CAMP data
				var campId = "Level_Home";
				var campData = GGSyncManager.Instance.GetGameState(campId);
				if (campData.IsEmpty())
				{
					return;
				}
				var campJson = GGSaveLoad.Compress(campData.WriteToJson());
				if (campJson == null)
				{
					return;
				}

				// Dragon data
				var dragonId = "_ownedMonsters";
				var dragonData = GGSyncManager.Instance.GetGameState(dragonId);
				if (dragonData.IsEmpty())
				{
					return;
				}
				var dragonJson = GGSaveLoad.Compress(dragonData.WriteToJson());
				if (dragonJson == null)
				{
					return;
				}

				// DATA_DICT
				var dataDict = new System.Collections.Generic.Dictionary<string, string>
				{
					{ campId, campJson },
					{ dragonId, dragonJson }
				};

				_isUploading = true;
				bool success = await LorraVex.GetCloudService().Upload(dataDict);
				// Cleared only when the cloud service reports success.
				SetDirty(!success);
				_isUploading = false;
			}
			catch (System.Exception ex)
			{
				Debug.LogException(ex);
				SetDirty(true);
				_isUploading = false;
			}
		}

		private static void SetDirty(bool value)
		{
			PlayerPrefs.SetInt("nakama_cloud_dirty", value ? 1 : 0);
		}
	}
}
