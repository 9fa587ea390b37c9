/*
 * Static helpers for the friends system. They drop gift objects into the camp as one loot orb,
 * block a user, open the block-or-report popup, and show an error popup that depends on the
 * connection. Two gates are also checked here: network reachability and dragon power.
 */
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.MergeDragons.BrataRen.Friends
{
	public class GGFriendUtils
	{
		public static DrawnObject DropGiftsInCamp(List<string> giftIds)
		{
			List<SaveData_DrawnObject> obj2Drop = new List<SaveData_DrawnObject>();
			foreach (var id in giftIds)
			{
				// Unknown ids are logged and skipped; for ["A","B"] where only A is defined, the
				// orb holds one object.
				if (MatchObjectDefinition.Definitions.TryGetValue(id, out var def))
				{
					var dobj = DrawnObject.Create_SaveData(def);
					obj2Drop.Add(dobj);
				}
				else
				{
					GuiManager.ErrorMessage("Tried to collect friend gift but definition does not exist: " + id);
				}
			}

			if (obj2Drop.Count > 0)
			{
				DrawnObject loot = Level.CreateLevelLootOrb(obj2Drop);
				loot.SetLabel("Dialogs/Friend_Gift_Orb_Label");
				Level.DropLevelLootOrb(loot);
				return loot; 
			}
			// Null when no id matched, including for an empty list, so callers must check.
			return null;
		}

		public static Action GetDefaultBlockAction(GGUserModel userModel)
		{
			// The returned action does nothing until it is invoked. It marks the friend blocked
			// locally before the server call, so the local flag stays set even if BlockPlayer
			// reports failure through ShowGenericError.
			return () =>
			{
				// Set friend as blocked on this device
				{
					if (userModel is GGUserModel.Friend csFriend)
					{
						csFriend.IsBlocked = true;
					}
				}
				// Actually send/persist the message/action
				{
					LorraVex.GetFriendService().BlockPlayer(userModel,
						() =>
						{
							string analyticsName = "block_friend";
							GGAnalyticsHelper.SendFriendsEvent(analyticsName, userModel.ServogramId, userModel.Tag);
						}, ShowGenericError);
				}
			};
		}

		public static bool ShowBlockOrReportUserPopup(GGUserModel userModel, Action onBlockAction)
		{
			// A model that is not a Friend yields -1 here, so only a Friend whose ProfileType is 1
			// counts.
			bool isRequestFriend = ((userModel as GGUserModel.Friend)?.ProfileType ?? -1) == 1;
			bool isReportingAllowed = MergeDragonsAppConfig.FRIEND_REPORTING_ENABLED && !isRequestFriend;
			// reporting disabled in config or user is a pending request
			if (!isReportingAllowed)
			{
				return false;
			}

			if (userModel is GGUserModel.Friend csFriend)
			{
				if (csFriend.IsBlocked)
				{
					return false;
				}

				PopupManager.Show(new ModalBlockOrReportDefinition(userModel, onBlockAction), PopupAdditionMode.STACK);
				// True only when the popup was actually shown; disabled reporting, a blocked
				// friend or a non-Friend model all give false.
				return true;
			}

			return false;
		}

		public static void ShowGenericError()
		{
			ShowGenericErrorWithMode(PopupAdditionMode.STACK);
		}

		public static void ShowGenericErrorWithMode(PopupAdditionMode mode)
		{
			string errorMessage = ScriptLocalization.Script.Friend_Generic_Error;
			// When offline, the connection message replaces the generic one.
			if (!IsConnectionActive())
			{
				errorMessage = ScriptLocalization.Dialogs.Friends_Connection_Error;
			}
			PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Dialog_Purchase_Fail_Title,
				errorMessage, ScriptLocalization.Script.Button_Okay), mode);
		}

		public static bool IsConnectionActive()
		{
			// Reachability reports only whether a network route exists, not whether the friend
			// servers answer.
			return Application.internetReachability != NetworkReachability.NotReachable;
		}

		public static bool IsFriendModeRequirementMet()
		{
			// Strictly greater than 7, so a power of exactly 7 fails and 8 passes.
			return DrawnObject.TotalDragonPower > 7;
		}
	}
}
