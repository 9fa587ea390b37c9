/*
 * Runs the challenge victory dialog: it shows the won reward and the time taken, then lets the
 * player take the reward once or pay gems to take it twice. Both choices save entries through
 * SaveLoad.AddItemToSavedBringHomeRewards and set uiLocked so later clicks are ignored. Both then
 * end in ReturnToMapAfterDelay, which calls BringHomeMenuDone on the current level. With no
 * challenge reward, the dialog skips all display and returns after half a second.
 */
using UnityEngine;
using System.Collections;
using I2.Loc;
using System;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;

public class Component_NGUI_ChallengeVictory : MonoBehaviour, BrataRen.MergeDragons.Components.IModalDialog
{
    public Component_NGUI_DrawnObjectIcon DrawnObjectIcon;
    public Component_NGUI_DrawnObjectIcon DoubledDrawnObjectIcon;
    public UILabel RewardDescription;
    public UILabel RewardSubdescription;
    public UILabel TimeElapsedLabel;
    public UILabel GemCost;

    public UIWidget DoubleParticleLocator;

    private bool uiLocked;

    public void InitFromDefinition(ModalDialogDefinition definition)
    {
        // The null-conditional chain covers a missing level, level data or challenge data, not
        // only a missing reward.
        var reward = Game.Instance.CurrentLevel?.Data?.GetChallengeV2Data()?.Reward;
        if (reward == null)
        {
            // This lamp is only for challenges. Just close and move on.
            StartCoroutine(ReturnToMapAfterDelay(.5f));
            return;
        }
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_ShowChallengeRewards);
        GGAnalyticsHelper.SendChallengeFunnelEvent(Game.Instance.CurrentLevel.ID, "victory", Singleton<GGChallengeLevelController>.Instance.TimeLeftInSeconds, MergeDragonsAppConfig.CHALLENGE_LEVELS_OPTIONAL);
        DrawnObject.CreateIcon_ForNGUI(reward.PrefabName, DrawnObjectIcon, false, false, RenderQueueModifierID.FRONT, true, SortOrderTransferTypeID.CollapseToZ);

        // Reuse same icon for doubled reward to prevent blinking
        DrawnObject.CreateIcon_ForNGUI(reward.PrefabName, DoubledDrawnObjectIcon, false, false, RenderQueueModifierID.FRONT, true, SortOrderTransferTypeID.CollapseToZ);
        // The second icon stays hidden until ShowDoubleDragonEffect reveals it.
        DoubledDrawnObjectIcon.gameObject.SetActive(false);

        GemCost.text = Game.Instance.CurrentLevel.Data.GetChallengeV2Data().RewardDupeCostGems.ToString();

        RewardDescription.text = reward.Name;

        if (reward.IsAMonsterDef)
        {
            // DPE hack
            RewardSubdescription.text = reward.DragonPower + " Dragon Power";
            RewardSubdescription.gameObject.SetActive(true);
        }
        else
        {
            RewardSubdescription.gameObject.SetActive(false);
        }

        // TotalTimeTaken is clamped at zero, so a negative value shows as zero time.
        TimeElapsedLabel.text = Component_NGUI_LevelTimer.FormatTimeSpan(TimeSpan.FromSeconds(Mathf.Max(Singleton<GGChallengeLevelController>.Instance.TotalTimeTaken, 0)));
    }

    public void OnOKClicked()
    {
        // uiLocked is set after the reward is saved and makes later clicks on either button do
        // nothing, so the reward is added only once.
        if (uiLocked) return;
        SaveLoad.AddItemToSavedBringHomeRewards(Game.Instance.CurrentLevel.Data.GetChallengeV2Data().Reward.PrefabName);

        uiLocked = true;

        StartCoroutine(ReturnToMapAfterDelay(.5f));
    }
    
    IEnumerator ReturnToMapAfterDelay(float delayInSeconds)
    {
        yield return new WaitForSeconds(delayInSeconds);
        Game.Instance.CurrentLevel.BringHomeMenuDone();
    }

    void ShowDoubleDragonEffect()
    {
        DoubledDrawnObjectIcon.gameObject.SetActive(true);
        
        float animDistance = 170.0f;
        // The two icons start stacked and slide 170 units apart over 0.2 seconds, the copy to the
        // right and the original to the left. The dialog closes 2.5 seconds later.
        LeanTween.moveLocal(DoubledDrawnObjectIcon.gameObject, DoubledDrawnObjectIcon.transform.localPosition + animDistance * Vector3.right, .2f).setEase(LeanTweenType.easeInOutQuad);
        LeanTween.moveLocal(DrawnObjectIcon.gameObject, DrawnObjectIcon.transform.localPosition - animDistance * Vector3.right, .2f).setEase(LeanTweenType.easeInOutQuad);

        StartCoroutine(ReturnToMapAfterDelay(2.5f));
    }

    public void OnDoubleRewardsClicked()
    {
        if (uiLocked) return;

        int price = Game.Instance.CurrentLevel.Data.GetChallengeV2Data().RewardDupeCostGems;
        // Without enough premium currency the shortage prompt shows and uiLocked stays false, so
        // either button can still be used.
        if (!Currencies.CanAfford(CurrencyID.Premium, price))
        {
            Currencies.ShowNotEnoughPremiumCurrency(false);
            return;
        }
        Currencies.Charge(CurrencyID.Premium, price);
        // The reward is saved twice, once for each copy.
        SaveLoad.AddItemToSavedBringHomeRewards(Game.Instance.CurrentLevel.Data.GetChallengeV2Data().Reward.PrefabName);
        SaveLoad.AddItemToSavedBringHomeRewards(Game.Instance.CurrentLevel.Data.GetChallengeV2Data().Reward.PrefabName);
        uiLocked = true;

        ShowDoubleDragonEffect();

        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Challenge_DoubleReward, 1f);
        Tween.ShakeCamera(2.0f);

        Globals.CreateParticlesOverUI("ParticleRoot_StarSlam", DoubleParticleLocator, DoubleParticleLocator.gameObject);
        GGAnalyticsHelper.SendEconSpendEvent(CurrencyID.Premium, EnumEconSpendType.DOUBLE_REWARD, Game.Instance.CurrentLevel.ID, null, -1, price);
    }
}
