/*
 * Runs the countdown for a timed challenge level as a singleton MonoBehaviour driven by Update.
 * SetSavedData restores time and purchase count before Init, and Init then starts the timer. When
 * time runs out a banner coroutine offers to buy more time. A purchase charges premium currency,
 * adds time and sets the state back to Running. A shop tutorial is triggered once 30% of the time
 * remains. The one free time boost is tracked in a static flag persisted through OnLoad/OnSave.
 */
using System.Collections;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using UnityEngine;

public class GGChallengeLevelController : Singleton<GGChallengeLevelController>
{
	public TutorialState ShopTutorialState = TutorialState.Disabled;
	
	private LevelState levelState = LevelState.Intro;
	private float totalTimeInSeconds = 0.0f;
	/// <summary>
	/// -1 means no saved time; Init only takes the full duration when the value is still negative,
	/// so a restored time survives Init.
	/// </summary>
	private float timeLeftInSeconds = -1.0f;
	private int numPurchasesMade = 0;

	/// <summary>
	/// Static so it outlives a level and can be copied to and from player save data.
	/// </summary>
	private static bool hasReceivedFreeTimeBoost;

	public float TimeLeftInSeconds { get { return timeLeftInSeconds; } }
	public int NumPurchasesMade { get { return numPurchasesMade; } }
	/// <summary>
	/// Elapsed time; for example, with a total of 120 and 45 left this returns 75.
	/// </summary>
	public float TotalTimeTaken { get { return totalTimeInSeconds - timeLeftInSeconds; } }

	public enum TutorialState
	{
		ShowingGameTip = 0,
		ShowShopButton = 1,
		ShopIsOpen = 2,
		Disabled = 3
	}

	private enum LevelState
	{
		Intro = 0,
		Running = 1,
		Paused = 2,
		Finished = 3,
		Disabled = 4
	}

	public static void OnLoad(SaveData_PlayerData data)
	{
		hasReceivedFreeTimeBoost = data.HasReceivedFreeTimeBoost;
	}

	public static void OnSave(SaveData_PlayerData data)
	{
		data.HasReceivedFreeTimeBoost = hasReceivedFreeTimeBoost;
	}

	public void Init(float totalTimeInSeconds)
	{
		this.totalTimeInSeconds = totalTimeInSeconds;
		
		if (timeLeftInSeconds < 0f)
		{
			timeLeftInSeconds = totalTimeInSeconds;
		}

		Singleton<InLevel_UIEventHandler>.Instance.LevelTimer.gameObject.SetActive(true);
		levelState = LevelState.Intro;

		StartTimer();
	}

	/// <summary>
	/// The affordability check passes at cost 0, so the first boost is always granted. It marks the
	/// free boost as used and saves player data without counting a purchase. Later boosts increment
	/// numPurchasesMade, which raises the next cost.
	/// </summary>
	public void OnExtraTimePurchased()
	{
		var cost = GetTimeBoostCost();
		var amount = GetTimeAwarded();

		if (!Currencies.CanAfford(CurrencyID.Premium, cost) )
		{
			Currencies.ShowNotEnoughPremiumCurrency(false);
			return;
		}

		if (!hasReceivedFreeTimeBoost)
		{
			SetFreeTimeBoostUsed();
		}
		else
		{
			numPurchasesMade++;
		}

		Currencies.Charge(CurrencyID.Premium, cost);
		AwardMoreTime(amount);
		Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Challenge_TimeAdded);
		MusicManager.AudioPlayer.FadeIn(1f, false);

		// Increase the "TimesExitedWithoutEnd" stat by 1 since it is a kind a exit
		Level level = Game.Instance.CurrentLevel;
		level.Data.TimesExitedWithoutEnd++;
		SaveData_Level saveData = level.GetSaveDataObject();
		GGSaveLoad.SaveLevelData(saveData, level.ID);

		GGAnalyticsHelper.SendEconSpendEvent(CurrencyID.Premium, EnumEconSpendType.BUY_TIME, Game.Instance.CurrentLevel.ID, null, -1L, cost);
	}

	public int GetTimeBoostCost()
	{
		if (!hasReceivedFreeTimeBoost)
		{
			return 0;
		}

		// Cost is 0 until the free boost is used. After that it is 50·2^min(n,2): n=0 → 50, n=1 →
		// 100, n≥2 → 200.
		var exponent = Mathf.Min(numPurchasesMade, 2); //Cap the exponent at 2
		return 50 * (int)Mathf.Pow(2, exponent);
	}

	private void SetFreeTimeBoostUsed()
	{
		hasReceivedFreeTimeBoost = true;
		GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
	}

	public float GetTimeAwarded()
	{
		return Game.Instance.CurrentLevel.Data.ChallengeTimeLimitSecondsPurchase;
	}

	/// <summary>
	/// Declining extra time resets the level only when the clock has actually run out.
	/// </summary>
	public void OnExtraTimeCancelled()
	{
		if (IsTimeUp())
		{
			Game.Instance.CurrentLevel.SetState(LevelStateID.Resetting);
		}
	}

	public void SetAsDisabled()
	{
		levelState = LevelState.Disabled;
	}

	public void SetSavedData(float timeLeftInSeconds, int numPurchases)
	{
		this.timeLeftInSeconds = timeLeftInSeconds;
		this.numPurchasesMade = numPurchases;
	}

	public void StartTimer()
	{
		levelState = LevelState.Running;
    }

    public void SetPaused(bool isPaused)
    {
        // Finished and Disabled are terminal here, so pausing or unpausing can't restart a timer
        // that has ended; only AwardMoreTime or StartTimer can.
        if (levelState == LevelState.Disabled || levelState == LevelState.Finished)
        {
            return;
        }

        if (isPaused)
        {
            levelState = LevelState.Paused;
        }
        else
        {
            levelState = LevelState.Running;
        }
    }

    /// <summary>
    /// Forces Running even from Finished, which is how a purchase after time-up resumes the
    /// countdown.
    /// </summary>
    public void AwardMoreTime(float additionalTimeInSeconds)
    {
        timeLeftInSeconds += additionalTimeInSeconds;
		levelState = LevelState.Running;
	}

	public void Deactivate()
	{
		Singleton<InLevel_UIEventHandler>.Instance.LevelTimer.gameObject.SetActive(false);
		levelState = LevelState.Disabled;
	}

    void Update()
    {
        if (levelState == LevelState.Disabled)
		{
			return;
		}

		if (levelState == LevelState.Running)
        {
            timeLeftInSeconds -= Time.deltaTime;
			
			// The shop tip threshold is 30% of total; with 300 seconds total it fires at 90
			// seconds left. ShowShopTutorial's own guards keep it from repeating every frame.
			if(timeLeftInSeconds <= 0.3 * totalTimeInSeconds)
			{
				ShowShopTutorial();
			}

			// Setting Finished here stops further ticks, so the banner coroutine starts only once.
			// The clamp below then leaves the display at 0.
			if (timeLeftInSeconds < 0)
			{
				StartCoroutine(ShowTimeUpBanner());
				levelState = LevelState.Finished;
			}
			timeLeftInSeconds = Mathf.Max(0, timeLeftInSeconds);
        }
		else if(levelState == LevelState.Paused && ShopTutorialState == TutorialState.ShowingGameTip)
		{
			UpdateShopTutorial();
		}

		Singleton<InLevel_UIEventHandler>.Instance.LevelTimer.SetTimerValue(timeLeftInSeconds, totalTimeInSeconds, levelState == LevelState.Paused);
		
		// Once the shop tutorial has opened a shop, closing every shop ends the tutorial and
		// clears the shop grid.
		if(ShopTutorialState == TutorialState.ShopIsOpen && !Singleton<InLevel_UIEventHandler>.Instance.IsAnyShopShowing)
		{
			ShopTutorialState = TutorialState.Disabled;
			Component_NGUI_ShopMenu.ClearGrid();
		}
	}

	public bool IsTimeUp()
	{
		// Threshold above zero because Update clamps the time to 0 when it expires, and slightly
		// positive leftovers also count as up.
		return timeLeftInSeconds < 0.2f;
	}

	private void UpdateShopTutorial()
	{
		// Proceeds only after the tip is recorded as shown, no popup is open and the level is in
		// play; it then moves to ShowShopButton and stacks the shop tutorial dialog.
		if(TomeTip.TipsShownBefore.Contains(GameTipTypeID.Tip_Challenge_Levels_Shop.ToString()) 
			&& !ModalDialogCounter.AreAnyPopupsShowing() 
			&& Game.Instance.CurrentLevel.State == LevelStateID.Playing)
		{
			ShopTutorialState = TutorialState.ShowShopButton;
			PopupManager.Show(ModalDialogDefinition.Create("ModalChallengeLevelsShopTutorial").SetExternalTapClose(false), PopupAdditionMode.STACK);
		}
	}

	private void ShowShopTutorial()
	{
		// Shows the shop tip at most once: only if it was never shown, the tutorial is idle, no
		// popup is open and the level is playing.
		if(!TomeTip.TipsShownBefore.Contains(GameTipTypeID.Tip_Challenge_Levels_Shop.ToString()) 
			&& ShopTutorialState == TutorialState.Disabled
			&& !ModalDialogCounter.AreAnyPopupsShowing() 
			&& Game.Instance.CurrentLevel.State == LevelStateID.Playing)
		{
			TomeTip.ShowGameTip(GameTipTypeID.Tip_Challenge_Levels_Shop);
			ShopTutorialState = TutorialState.ShowingGameTip;
		}
	}

	private IEnumerator ShowTimeUpBanner()
	{
		Debug.Log("Showing time up banner");
		
		Singleton<InLevel_UIEventHandler>.Instance.TimeUpBanner.SetActive(true);
		Singleton<InLevel_UIEventHandler>.Instance.TimeUpBanner.GetComponent<Component_NGUI_UITransition>().Show();
		Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Challenge_OutOfTime);
		MusicManager.AudioPlayer.FadeOut(1f, 0f, false);

		// After one second, offer to buy time only if still in a challenge area and the level is
		// still playing; otherwise just hide the banner.
		yield return new WaitForSeconds(1f);
			
		if(Game.InAChallengeArea)
		{
			if(Game.Instance.CurrentLevel.State == LevelStateID.Playing)
			{
				Singleton<InLevel_UIEventHandler>.Instance.TimeUpBanner.GetComponent<Component_NGUI_UITransition>().Hide();
				Singleton<InLevel_UIEventHandler>.Instance.ShowBuyTimePopup();
			}
			else
			{
				Singleton<InLevel_UIEventHandler>.Instance.TimeUpBanner.SetActive(false);
			}
		}
	}
}
