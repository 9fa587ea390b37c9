using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's sound effects: one clip per named effect (set on the AudioManager prefab that Game instantiates while loading),
/// bundles of clips of which one is picked per play. Sound can be switched off in the settings; the setting is saved with
/// SaveData_Settings. The sound device itself is plain here: a play picks its clip and stops at Emit.
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
    public AudioClip BuyingEggBankContents, ConfirmEggDecision, JeweledEggAppears, JeweledEggBounce;
    public AudioClip JeweledEggCollected, JeweledEggCollectedFinal, OpenedEggBank, SFX_ActivateNeighborHealer;
    public AudioClip SFX_ActivateNeighborHealerWoosh, SFX_BuyBoost, SFX_BuyFromShop, SFX_CampNodeHeal;
    public AudioClip SFX_Celebrate_CampUnlocked, SFX_Celebrate_FirstDragon_AnimationAudio, SFX_Celebrate_KalaSaved_AnimationAudio, SFX_Celebrate_KalaSaved_PostAnimation;
    public AudioClip SFX_Celebrate_LevelRewardsUnlocked, SFX_Celebrate_QuestsUnlocked, SFX_Challenge_DoubleReward, SFX_Challenge_OutOfTime;
    public AudioClip SFX_Challenge_TimeAdded, SFX_CollectDailyGems, SFX_Defeated_BannerAppears, SFX_Defeated_CameraRumble;
    public AudioClip SFX_DiscoverNewDragonReveal, SFX_DiscoverNewObjectReveal, SFX_DupeAppears, SFX_DupeGlassCracks_1;
    public AudioClip SFX_DupeGlassCracks_2, SFX_DupeGlassShatters, SFX_EmptyStarAppearsOnWinScreen, SFX_Friend_AcceptFriend;
    public AudioClip SFX_Friend_AddFriend, SFX_Friend_CollectGift, SFX_Friend_ListEditSave, SFX_Friend_List_EditOff;
    public AudioClip SFX_Friend_List_EditOn, SFX_Friend_MapToggleGroupExpand, SFX_Friend_Profile_ProfanityFound, SFX_Friend_Profile_Save;
    public AudioClip SFX_Friend_Profile_SelectPortrait, SFX_Friend_SearchTriggered, SFX_Friend_Search_X, SFX_Friend_SendGift;
    public AudioClip SFX_Friend_ShowHideFriend, SFX_Friend_SocialDragonGet, SFX_Friend_SocialDragonProgress, SFX_Friend_TapInvite;
    public AudioClip SFX_Friend_TextEntryCharacter, SFX_GotAllStarsOnWinScreen, SFX_GotLevelProgressReward, SFX_HomeStarCountIncreased;
    public AudioClip SFX_ItemTrashed, SFX_JustDiscoveredItem, SFX_Kala_ItemHitsShip, SFX_Kala_QuestConditionComplete;
    public AudioClip SFX_Kala_TapCollectReward, SFX_Kala_TapGiveButton, SFX_LevelComplete_1, SFX_LevelComplete_2;
    public AudioClip SFX_LevelComplete_3, SFX_LevelComplete_4, SFX_LevelComplete_5, SFX_MakeWinMatch;
    public AudioClip SFX_MediumCelebration_4, SFX_MediumCelebration_7, SFX_MonsterEnterHome, SFX_MonsterExitHome;
    public AudioClip SFX_Moon_GachaHit, SFX_Moon_GaugeUp, SFX_Moon_RewardObtained, SFX_ObjectGrowsOrMiscAppears;
    public AudioClip SFX_OpenLootOrb, SFX_OpenSpecialMenu, SFX_OpenTomeTip, SFX_OptionToggleOff;
    public AudioClip SFX_OptionToggleOn, SFX_OtherSettingTriggered, SFX_PointsEarned_Long_2, SFX_PointsEarned_Medium;
    public AudioClip SFX_PointsEarned_Short_2, SFX_Points_MeterTickUp_Bonus, SFX_PopHighLevelLootOrb, SFX_PremiumPurchased;
    public AudioClip SFX_QuestComplete, SFX_QuestProgressed, SFX_RefillEnergy, SFX_SelectSecretLevel;
    public AudioClip SFX_SellKaching, SFX_ShortCelebration_1, SFX_ShowChallengeRewards, SFX_ShowNeedChalices;
    public AudioClip SFX_StarAppearsOnWinScreen_Star1, SFX_StarAppearsOnWinScreen_Star2, SFX_StarAppearsOnWinScreen_Star3, SFX_StarAppearsOnWinScreen_SupplementImpact;
    public AudioClip SFX_StarImpact, SFX_TempleUpgrade, SFX_UnSummonDragon, SFX_Unlock;
    public AudioClip SFX_VictoryChest_UnlockNow, SFX_WakeDragons, SFX_WinNewFastTime, SFX_WinNewHighScore;
    public AudioClip SFX_WinScreenTickUps, SFX_WorldLevelUnlock, SFX_ZomblinTowerDestroyed, SFX_ZomblinTowerHitByEnergyFull;
    public AudioClip SFX_ZomblinTowerTappedByPlayer_Overlay1;

    // Bundles: one clip of the bundle is played, picked as the caller's BundlePlayTypeID says.
    public AudioClip[] SFX_Bundle_EzraAppear_Fireworks, SFX_Bundle_LifeParticleHit, SFX_Bundle_Match3_Object, SFX_Bundle_ModularPointsBanked;
    public AudioClip[] SFX_Bundle_PageFlipSound, SFX_Bundle_WinQualityStamps, SFX_Bundle_ZomblinTowerDamaged;

    public bool IsSoundOn = true;

    readonly Dictionary<AudioClip[], int> m_nextInSequence = new Dictionary<AudioClip[], int>();

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void SoundToggled(bool isOn)
    {
        IsSoundOn = isOn;
    }

    public static void PlayDialogClosedSound()
    {
        Instance.Play(Instance.SFX_Bundle_PageFlipSound, BundlePlayTypeID.Random);
    }

    public void Play(AudioClip clip)
    {
        Play(clip, 1f);
    }

    public void Play(AudioClip clip, float volume)
    {
        Emit(clip, volume);
    }

    public void Play(AudioClip[] bundle, BundlePlayTypeID playType)
    {
        Emit(Pick(bundle, playType, 0), 1f);
    }

    public void PlayAt(AudioClip clip, Vector3 position, float volume = 1f)
    {
        Emit(clip, volume);
    }

    public void PlayAt(AudioClip clip, GameObject atObject)
    {
        Emit(clip, 1f);
    }

    public void PlayAt(AudioClip[] bundle, BundlePlayTypeID playType, Vector3 position, float volume)
    {
        Emit(Pick(bundle, playType, 0), volume);
    }

    public void PlayAt_ItemLevelBased(AudioClip[] bundle, BundlePlayTypeID playType, Vector3 position, int itemLevel)
    {
        Emit(Pick(bundle, playType, itemLevel), 1f);
    }

    public void PlayAtGui(AudioClip clip, GameObject guiObject)
    {
        Emit(clip, 1f);
    }

    AudioClip Pick(AudioClip[] bundle, BundlePlayTypeID playType, int itemLevel)
    {
        if (bundle == null || bundle.Length == 0)
            return null;

        switch (playType)
        {
            case BundlePlayTypeID.Sequential:
                int next;
                m_nextInSequence.TryGetValue(bundle, out next);
                m_nextInSequence[bundle] = (next + 1) % bundle.Length;
                return bundle[next];
            case BundlePlayTypeID.BasedOnItemLevel:
                return bundle[Mathf.Clamp(itemLevel - 1, 0, bundle.Length - 1)];
            default:
                return bundle[Random.Range(0, bundle.Length)];
        }
    }

    // Where a clip would go to the speaker: nothing plays while sound is off or without a clip.
    void Emit(AudioClip clip, float volume)
    {
        if (!IsSoundOn || clip == null || volume <= 0f)
            return;
    }
}
