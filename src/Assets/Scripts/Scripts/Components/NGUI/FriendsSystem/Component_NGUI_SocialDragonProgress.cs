/*
 * Shows progress toward a free social dragon and claims it when allowed. While the panel is
 * enabled, a coroutine rewrites the progress label every second with the invite cooldown or a
 * daily hint. UpdateUI draws the reward icon, the invite fill and the remaining count, then calls
 * TryClaimDragon. That claim needs a connection, fewer than nine claims and the friend service's
 * approval. A successful claim drops the dragon in camp, shows a popup and calls UpdateUI again,
 * so claiming repeats until the service refuses or the limit is reached, and then the panel hides
 * itself.
 */
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Friends;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using System.Collections;
using UnityEngine;

public class Component_NGUI_SocialDragonProgress : MonoBehaviour
{
	public Component_NGUI_DrawnObjectIcon RewardIcon;
	public UILabel ProgressLabel;
	public UISprite ProgressFill;
	public UILabel DragonsLeft;

	private static int SocialDragonClaimLimit = 9;
	private string _rewardId;
	private bool _isCooldownCoroutineActive = false;

	// Player Model
	private int socialDragonClaimed => LorraVex.GetFriendService().GetMyUserModel().RewardsClaimed;

	private void Awake()
	{
		RewardIcon.gameObject.SetActive(false);
	}

	private void OnEnable()
	{
		StartCoroutine(RefreshInviteCooldown());
	}

	IEnumerator RefreshInviteCooldown()
	{
		while (true)
		{
			if (LorraVex.GetFriendService().IsSocialInviteInCooldown())
			{
				ProgressLabel.text = LorraVex.GetFriendService().GetFormattedInviteCooldown();
			}
			else
			{
				ProgressLabel.text = ScriptLocalization.Dialogs.Friend_Social_Dragon_Desc_Short_Daily;
			}

			yield return new WaitForSeconds(1f);
		}
	}

	private void OnDisable()
	{
		// Stops the label loop; OnEnable starts a new one, so only one loop runs at a time.
		StopAllCoroutines();
	}

	// CLAIM SOCIAL DRAGON - TRY
	public void TryClaimDragon()
	{
		if (!GGFriendUtils.IsConnectionActive())
		{
			GGFriendUtils.ShowGenericError();
			return;
		}

		// With 8 claimed the check passes; with 9 it fails and nothing happens, not even an error
		// popup.
		bool isDragonClaimLimitOk = socialDragonClaimed < SocialDragonClaimLimit;
		if (isDragonClaimLimitOk && LorraVex.GetFriendService().CanClaimSocialDragon())
		{
			LorraVex.GetFriendService().TryClaimSocialDragon((success) =>
			{
				// Success
				if (success)
				{
					AwardDragon();
					UpdateUI();

					// Analytics
					GGAnalyticsHelper.SendFriendsEvent("get_social_dragon", null, null);
				}
				// Failure
				else
				{
					GGFriendUtils.ShowGenericError();
				}
			});
		}
	}

	public void UpdateUI()
	{
		if (socialDragonClaimed < SocialDragonClaimLimit)
		{
			string rewardDragon = "Dragon_Friend_0";
			DrawnObject.CreateIcon_ForNGUI(rewardDragon, RewardIcon);
			// Four invites fill the bar: 2 sent gives 0.5, and 6 sent clamps to 1.
			ProgressFill.fillAmount = Mathf.Clamp01(LorraVex.GetFriendService().GetMyUserModel().InvitesSent / 4f);

			// With 3 claimed this shows 6 left; Max keeps the count from going negative.
			var dragonsLeft = Mathf.Max(SocialDragonClaimLimit - socialDragonClaimed, 0);
			DragonsLeft.text = string.Format(ScriptLocalization.Script.Smart_Timed_Shop_Quantity_Left, dragonsLeft);

			// _rewardId is set only here, and AwardDragon and OnSocialDragonClicked look it up in
			// the definitions, so they need UpdateUI to have run first.
			_rewardId = rewardDragon;

			RewardIcon.gameObject.SetActive(true);

			TryClaimDragon();
		}
		else
		{
			// Limit reached 
			gameObject.SetActive(false);
		}
	}

	private void AwardDragon()
	{
		MatchObjectDefinition obj = MatchObjectDefinition.Definitions[_rewardId];
		var temp = new System.Collections.Generic.List<string>() { _rewardId };
		GGFriendUtils.DropGiftsInCamp(temp);
		PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Friend_Social_Dragon_Title, string.Format(ScriptLocalization.Script.Friend_Social_Dragon_Obtained, obj.Name),
			ScriptLocalization.Script.Button_Okay, true, obj, true), PopupAdditionMode.STACK);
		Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_SocialDragonGet);
	}

	public void OnSocialDragonClicked()
	{
		Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_SocialDragonProgress);
		PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Friend_Social_Dragon_Title, ScriptLocalization.Dialogs.Friend_Social_Dragon_Desc,
			ScriptLocalization.Script.Button_Okay, true, MatchObjectDefinition.Definitions[_rewardId], true), PopupAdditionMode.STACK);
	}
}
