using System;
using System.Linq;
using UnityEngine;

using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using BrataRen.MergeDragons.Components;

/// <summary>
/// Alarm bonus offer popup with a countdown. It hides itself once the countdown passes zero.
/// </summary>
public class Modal_TimedBonus : MonoBehaviour
{
    enum TimedBonusType
    {
        ALARM
    }

    enum BonusItemPriceTypeID
    {
        UNSET = 0,
        IAP = 1,
        GEMS = 2
    }

    public Component_NGUI_UITransition m_transitioner;
    
    public UILabel m_label_header;
    public UILabel m_label_body;
    public UILabel m_label_objectLevel; // Only applicable for matchAttached bonuses
    public UILabel m_label_timer_time;
    public UILabel m_label_buttonHeader;
    public UILabel m_label_cost;    // Kept underneath "buy now" button - Either the IAP cost or "Gems".
    public UISlider m_progressMeter;    // Tied to timer.
    public Component_NGUI_DrawnObjectIcon m_drawnIcon_Gems; // Only active if we're TRYING to sell Gems (the CURRENCY)
    public Component_NGUI_DrawnObjectIcon m_drawnIcon_BonusObject;  // Icon of either the bonus gems or the bonus object in question.

    // Discount Badge Support
    public GameObject m_discountBadge; // Hide if discount not offered.
    public UILabel m_discountAmount; // Number amount of discount percentage in badge

    private GGAlarmClock alarmClock;
    /// <summary>
    /// Both defaults hold only until Show copies the alarm's timeout and remaining time.
    /// </summary>
    private float m_totalSecondsStartedWith = 180; // Configuring a 180 seconds alarm is probably good as any default to never allow a crash.
    private float m_timeLeftSeconds = 180; // Configuring a 180 seconds alarm is probably good as any default to never allow a crash.

    private void Start()
    {
    }

    /// <summary>
    /// A null alarm returns early, before anything is shown or tracked, and the fields keep their
    /// earlier values.
    /// </summary>
    public void Show(GGAlarmClock alarmClock, float timeRemaining)
    {
        // If we don't have an alarm clock then something is wrong:
        if (alarmClock == null)
            return;

        this.alarmClock = alarmClock;

        // Set up Timer values
        m_totalSecondsStartedWith = alarmClock.timeout;
        m_timeLeftSeconds = timeRemaining;

        // Must run after this.alarmClock is assigned, since it reads the alarm's discount and
        // iapId.
        SetUpValuesForOffer();  // This offer is presumed to be configured from outside before we arrive.

        m_transitioner.Show();
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_OpenSpecialMenu);

        // Send the click to Funnel event:
        GGAnalyticsHelper.SendAlarmFunnelEvent("click", alarmClock.id, alarmClock.attachedDrawnObjectGuid);
    }

    void SetUpValuesForOffer()
    {
        BonusItemPriceTypeID currencyTypeToBuy = BonusItemPriceTypeID.IAP;  // Always IAP it seems as of 2019.02.01 - hm - keeping this here since it itnerfaces with another function and the expected behavior for these were considered based on this guard.
        string itemToShowID = "Alarm_Bonus_0"; // USED the be (dynamically): alarmClock.attachedDrawnObjectID; hold on to level and attached soruce id here for reference.

        // New Alarm 2.0
        string bonusIconId = "Alarm_Bonus_1";  // New Alarm 2.0
        string bodyKey = "Dialogs/TimedBonus_Alarm_Offer_Body";    // New Alarm 2.0
        string buttonLabelKey = "Dialogs/TimedBonus_Alarm_Offer_ButtonLabel";  // New Alarm 2.0
        int discountPercentage = alarmClock.discount;   // New Alarm 2.0
        // The alarm's iapId must be a key in DefinitionMap. The purchase button looks up the same
        // key.
        string costString = PremiumCurrencyPackDefinition.DefinitionMap[alarmClock.iapId].LocalizedCost;   // New Alarm 2.0
        TimedBonusType timedBonusType = TimedBonusType.ALARM;

        // The item for the banner buy now button and the item for the bonus reward are the same in this scheme:
        MatchObjectDefinition matchObjectDefinition = MatchObjectDefinition.Definitions[itemToShowID];

        // The header and level text come from "Alarm_Bonus_0", but the bonus icon is drawn from
        // "Alarm_Bonus_1".
        m_label_header.text = matchObjectDefinition.Name;
        m_label_body.text = TryDoStringSubstitutions(I2.Loc.ScriptLocalization.Get(bodyKey), timedBonusType, alarmClock);
        m_label_objectLevel.text = matchObjectDefinition.GetVisibleLevelText();
        m_label_buttonHeader.text = I2.Loc.ScriptLocalization.Get(buttonLabelKey);
        // Holds the localized IAP price. The discount badge appears only when discount is above
        // zero.
        m_label_cost.text = costString;
        // If unassigned, percentage should be "0" which is sort of equivalent to no discount
        m_discountAmount.text = "-" + discountPercentage + "%";
        // Let's only show the percentage discount if the item is put on discount - maybe a slight visual no no?
        m_discountBadge.SetActive(discountPercentage > 0);

        if (currencyTypeToBuy == BonusItemPriceTypeID.GEMS)
        {
            DrawnObject.CreateIcon_ForNGUI("Premium_1_Root", m_drawnIcon_Gems);
        }

        DrawnObject.CreateIcon_ForNGUI(bonusIconId, m_drawnIcon_BonusObject); // Only use the ID is this gets updated to be something else!
    }

    private static string TryDoStringSubstitutions(string text, TimedBonusType bonusType, GGAlarmClock alarmClock)
    {
        if (bonusType == TimedBonusType.ALARM)
        {
            // Shows the manager's reduction plus this alarm's own, e.g. 10 + 5 gives "15".
            text = text.Replace("{SLEEPBONUS}", (GGAlarmClockManager.GetSleepReduction() + alarmClock.sleepReduction).ToString());
        }
        return text;
    }

    public void Hide()
    {
        m_transitioner.Hide();
    }
    
    // Update is called once per frame
    void Update()
    {
        // Uses scaled frame time, so it runs slower or faster with Time.timeScale and stops
        // counting while disabled.
        m_timeLeftSeconds -= Time.deltaTime;  // This will be user or system? adjusted time to be careful
        if (m_timeLeftSeconds < 0)
        {
            // Returns before the label update, so the timer never displays a negative time.
            Hide();
            return;
        }
        m_label_timer_time.text = Timer.GetDisplayString(m_timeLeftSeconds);
        // Fraction of time left, e.g. 45 s left of a 180 s timeout sets the meter to 0.25.
        m_progressMeter.value = m_timeLeftSeconds / m_totalSecondsStartedWith;
    }

    public void Event_CloseButtonPressed()
    {
        Hide();
    }
    
    // What kind of button? - The "X" button or the "Buy Now" button
    public void Event_PurchaseButtonPressed()
    {
        // Always close the popup:
        Hide();

        // Behavior specified from incoming purchase specification, primarily:
        Billing.Instance.TryMakePurchase(PremiumCurrencyPackDefinition.DefinitionMap[alarmClock.iapId], transform.name);
    }

    /// <summary>
    /// Static, so it can run after the popup is gone. The body uses only the manager's sleep
    /// reduction, not the alarm's own.
    /// </summary>
    public static void Event_PurchaseSuccess(GGAlarmClock alarmClock)
    {
        // New Alarm 2.0 variables:
        string bodyKey = "Dialogs/TimedBonus_Alarm_Success_Body";
        string bonusIconId = "Alarm_Bonus_1";
        int bonusType = 0;
        
        string body = I2.Loc.ScriptLocalization.Get(bodyKey);

        if (bonusType == 0)
        {
            body = body.Replace("{SLEEPBONUS}", GGAlarmClockManager.GetSleepReduction().ToString());
        }

        PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(I2.Loc.ScriptLocalization.Script.SuccessExclamation, 
                                                                              body,
                                                                              I2.Loc.ScriptLocalization.Script.Button_Awesome, true,
                                                                              MatchObjectDefinition.Definitions[bonusIconId]), PopupAdditionMode.STACK);
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_PremiumPurchased);
    }

    public void PurchasesCallBack(string code)
    {
        // Passes the purchase result code unchanged to Billing.
        Billing.Instance.PurchasesCallBack(code);
    }
}
