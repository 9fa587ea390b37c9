/*
 * Shows the current live event's dialog. It has a progress bar split into equal tier sections by
 * divider objects, one reward disc per tier placed over those dividers, a panel describing the
 * selected or active reward, a countdown, and a button that either enters the event level or just
 * closes. InitFromDefinition drives the flow: Init builds the labels, dividers and discs from the
 * event definition, SetProgress fills the bar and stores the current tier, and Show refreshes the
 * disc states and plays the transition. SetActiveReward reads the shared fields currentTier,
 * isCurrentTierCompleted, rewardDiscs and _rewardIds, so it does nothing until InitRewards has
 * created the discs.
 */
using System;
using System.Linq;

using UnityEngine;

using I2.Loc;

using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;


public class Component_NGUI_ModalLiveEvent : MonoBehaviour, IModalDialog
{
    public UILabel titleLabel;
    public UILabel howToPlayLabel;
    public UILabel buttonLabel;
    public UILabel timeLeftLabel;
    public UILabel progressLabel;

    public UILabel currentRewardNameLabel;
    public UILabel currentRewardDescLabel;
    public Component_NGUI_DrawnObjectIcon currentRewardImage;

    public UISprite resourceIcon;

    public UIWidget rewardsContainer;
    public UIWidget progressContainer;
    public UISprite progressFillImage;
    public UIWidget rewardDiscPrefab;
    public UIWidget arrowWidget;
    public GameObject progressDividerPrefab;

    public GameObject entryRequirement;
    public UILabel entryRequirementLabel;

    public Component_NGUI_UITransition transitioner;
    public GameObject RewardsCollectedContainer;

    /// <summary>
    /// Disc i stands for tier i and is rebuilt by InitRewards. SetActiveReward and OnClickReward
    /// index it with the same tier numbers they use for _rewardIds.
    /// </summary>
    protected Component_NGUI_LiveEvent_RewardDisc[] rewardDiscs;
    protected Component_NGUI_LiveEvent_RewardDisc_Slot[] rewardSlots;
    private GameObject[] progressDividers;

    protected string[] _rewardIds;
    /// <summary>
    /// Layout uses only the number of entries; the entry values matter only to
    /// GetTotalResourceUntilTier.
    /// </summary>
    private int[] _tierSegments;

    /// <summary>
    /// Usable bar width in local units, 26 less than the container width. Divider positions, fill
    /// width and fill position are all measured against it.
    /// </summary>
    protected int progressFullWidth;
    /// <summary>
    /// Local width of one tier section: progressFullWidth divided by the number of tier segments.
    /// </summary>
    protected float dividerDistance;

    private int currentTier;
    private bool isCurrentTierCompleted;

    private Action cancelCallback;
    private Action enterLevelCallback;

    public static Color Color_Default = new Color( 0.121f, 0.215f, 0.457f, 1.0f );


    private void Awake()
    {
        // For example, a container 526 wide gives a bar 500 wide.
        progressFullWidth = progressContainer.width - 26;
    }

    public virtual void InitFromDefinition( ModalDialogDefinition definition )
    {
        GGEventDefinition ev = GGEventManager.GetCurrentEvent();
        Init( ev );

        GGEventProgress eventProgress = ev.GetEventProgress( GGEventManager.GetCurrentEventCurrency() );

        // The level is clamped to the last tier index, so once every tier is done the bar still
        // addresses an existing disc rather than one past the end.
        SetProgress( Mathf.Min( eventProgress.level, ev.GetMaxLevel() - 1 ),
            eventProgress.progressInCurrentTier, eventProgress.pointsInCurrentTier );
        // When the level reaches the max level, the collected panel replaces the progress bar.
        var isRewardsCollected = eventProgress.level >= ev.GetMaxLevel();
        RewardsCollectedContainer.SetActive( isRewardsCollected );
        progressContainer.gameObject.SetActive( !isRewardsCollected );
        Show();
    }

    public void Init( GGEventDefinition eventDef )
    {
        _rewardIds = eventDef.GetRewardsIds();
        _tierSegments = eventDef.GetRewardTierSegments();

        // Event types not listed in the switch leave the how-to-play text unchanged.
        GGEventType type = eventDef.GetEventType();
        switch ( type )
        {
            case GGEventType.Grinding:
                howToPlayLabel.text = ScriptLocalization.Script.Event_HowTo_Grind;
                break;

            case GGEventType.Merge5:
                howToPlayLabel.text = ScriptLocalization.Script.Event_HowTo_Merge5;
                break;

            case GGEventType.MergeCombo:
                howToPlayLabel.text = ScriptLocalization.Script.Event_HowTo_MergeCombo;
                break;
        }

        // Recomputed here as well as in Awake, so the layout below uses the container's width at
        // the time Init runs.
        progressFullWidth = progressContainer.width - 26;
        // Dividers must exist before InitRewards runs, because it reads their world positions to
        // place the discs.
        InitProgressDividers( _tierSegments );
        InitRewards( _rewardIds );

        titleLabel.text = string.Format( ScriptLocalization.Script.Event_Title, eventDef.EventName );
        entryRequirementLabel.text = string.Format( ScriptLocalization.Script.Event_Popup_Requirements_Not_Met, eventDef.GetDragonPowerThreshold() );

        var atlasName = eventDef.GetEventAtlasName();
        if ( !string.IsNullOrEmpty( atlasName ) )
        {
            // The atlas loads asynchronously. The callback checks resourceIcon for null because
            // the dialog may have been destroyed by the time the load finishes.
            PrefabDB.GetPrefabAsync<GameObject>( atlasName, ( atlasObj ) =>
            {
                if ( resourceIcon != null && atlasObj != null )
                {
                    resourceIcon.atlas = atlasObj.GetComponent<UIAtlas>();
                    resourceIcon.spriteName = eventDef.GetEventResourceIconSpriteName();
                    resourceIcon.SetDimensions( 128, 128 );
                }
            } );
        }
    }

    /// <summary>
    /// Lays out tierSegments.Length - 1 dividers evenly from the bar's left edge and destroys any
    /// left from an earlier call. With a 500-wide bar and 4 segments, dividerDistance is 125, the
    /// start is -250, and dividers land at -125, 0 and 125; the bar's two ends get none. With
    /// showDividers false the dividers stay inactive but still serve as position markers for the
    /// discs.
    /// </summary>
    protected void InitProgressDividers( int[] tierSegments, bool showDividers = true )
    {
        _tierSegments = tierSegments;
        Vector2 firstDividerPos = new Vector2( -progressFullWidth / 2f, 0 );
        dividerDistance = ( float ) progressFullWidth / tierSegments.Length;

        if ( progressDividers != null )
        {
            foreach ( GameObject progressDivider in progressDividers )
            {
                if ( progressDivider != null )
                {
                    Destroy( progressDivider );
                }
            }
        }

        progressDividers = new GameObject[ tierSegments.Length - 1 ];
        for ( int i = 0; i < tierSegments.Length - 1; i++ )
        {
            GameObject divider = Instantiate( progressDividerPrefab );
            divider.transform.SetParent( progressContainer.transform );
            divider.transform.localScale = Vector3.one;
            divider.transform.localPosition = firstDividerPos + new Vector2( ( i + 1 ) * dividerDistance, 0 );
            divider.SetActive( showDividers );
            progressDividers[ i ] = divider;
        }
    }

    /// <summary>
    /// Replaces the reward discs with one per reward id, each starting uncompleted and
    /// unhighlighted. Disc i sits at divider i, and any disc past the last divider sits one section
    /// further on. With dividers at local -125, 0 and 125 and four rewards, the discs land at -125,
    /// 0, 125 and the bar's right end at 250. rewardSlots is rebuilt only when SetSlotDiscs is
    /// true.
    /// </summary>
    protected void InitRewards( string[] rewardIds, bool addCallbacks = true, bool SetSlotDiscs = false )
    {
        _rewardIds = rewardIds;
        int numberRewards = rewardIds.Length;

        if ( rewardDiscs != null )
        {
            foreach ( Component_NGUI_LiveEvent_RewardDisc rewardDisc in rewardDiscs )
            {
                if ( rewardDisc != null )
                {
                    Destroy( rewardDisc.gameObject );
                }
            }
        }

        if ( SetSlotDiscs == true )
        {
            rewardSlots = new Component_NGUI_LiveEvent_RewardDisc_Slot[ numberRewards ];
        }

        rewardDiscs = new Component_NGUI_LiveEvent_RewardDisc[ numberRewards ];
        // Section width in world space: the gap between the first two dividers, or with fewer than
        // two dividers, dividerDistance converted through the container's transform.
        float dividerWidth = progressDividers.Length > 1
            ? progressDividers[ 1 ].transform.position.x - progressDividers[ 0 ].transform.position.x
            : progressContainer.transform.TransformVector( new Vector3( dividerDistance, 0, 0 ) ).x;

        for ( int i = 0; i < numberRewards; i++ )
        {
            float xValueOfNextDivider = progressDividers[ progressDividers.Length - 1 ].transform.position.x + dividerWidth;
            if ( i < progressDividers.Length )
            {
                xValueOfNextDivider = progressDividers[ i ].transform.position.x;
            }

            GameObject rewardObj = Instantiate( rewardDiscPrefab.gameObject );
            rewardObj.transform.SetParent( rewardsContainer.transform );
            rewardObj.transform.localScale = Vector3.one;
            // World x is set first to line up with the divider. Local y and z are then zeroed so
            // the disc sits on the rewards container's centerline.
            rewardObj.transform.position = new Vector2( xValueOfNextDivider, 0 );
            rewardObj.transform.localPosition = new Vector3( rewardObj.transform.localPosition.x, 0 );

            rewardDiscs[ i ] = rewardObj.GetComponent<Component_NGUI_LiveEvent_RewardDisc>();

            if ( SetSlotDiscs == true )
            {
                rewardSlots[ i ] = rewardObj.GetComponent<Component_NGUI_LiveEvent_RewardDisc_Slot>();
            }

            if ( addCallbacks )
            {
                // With addCallbacks false, clicking a disc does not reach OnClickReward.
                rewardDiscs[ i ].clickCallback += OnClickReward;
            }
            // OnClickReward uses this tier number to find both the reward id and the disc.
            rewardDiscs[ i ].tier = i;
            rewardDiscs[ i ].ShowUncompleted();
            rewardDiscs[ i ].RemoveHighlight();

            rewardDiscs[ i ].SetRewardIcon( rewardIds[ i ] );
        }
    }

    /// <summary>
    /// Shows the clicked disc's reward in the detail panel with a punch-scale animation and moves
    /// the arrow beneath that disc. Unlike SetActiveReward, it looks up the definition without a
    /// ContainsKey check and builds the icon immediately instead of waiting for a prefab load.
    /// </summary>
    private void OnClickReward( Component_NGUI_LiveEvent_RewardDisc reward )
    {
        int rewardIndex = reward.tier;

        string rewardId = _rewardIds[ rewardIndex ];
        MatchObjectDefinition definition = MatchObjectDefinition.Definitions[ rewardId ];

        SetSelectedRewardText( definition );

        // Set reward image
        currentRewardImage.enabled = true;
        DrawnObject rewardDrawnObject = DrawnObject.CreateIcon_ForNGUI( rewardId, currentRewardImage );
        Globals.RemoveShadows( rewardDrawnObject );
        Tween.PunchScale( rewardDrawnObject, "Punch Event Reward", 1.5f, 0.25f );

        // Move arrow under reward
        arrowWidget.transform.position = new Vector2( rewardDiscs[ rewardIndex ].transform.position.x, arrowWidget.transform.position.y );
    }

    /// <summary>
    /// Chooses the description line by reward kind. Monsters show their dragon power and eggs or
    /// stone and coin storage show their short description, both in the default colors. Anything
    /// else shows its rarity name in the rarity's own text and shadow colors.
    /// </summary>
    private void SetSelectedRewardText( MatchObjectDefinition definition )
    {
        currentRewardNameLabel.text = definition.InfoPanelHeadlineText;

        if ( definition.IsAMonsterDef )
        {
            currentRewardDescLabel.text = I2.Loc.ScriptLocalization.Script.DragonPower + ": " + definition.DragonPower;

            currentRewardDescLabel.color = Color_Default;
            currentRewardDescLabel.effectColor = Color.white;
        }
        else if ( definition.IsEgg || definition.HasCategory( CategoryID.StoneStorage ) || definition.HasCategory( CategoryID.CoinStorage ) )
        {
            currentRewardDescLabel.text = definition.DescriptionShort_Base;

            currentRewardDescLabel.color = Color_Default;
            currentRewardDescLabel.effectColor = Color.white;
        }
        else
        {
            currentRewardDescLabel.text = definition.Rarity.Name;

            currentRewardDescLabel.color = definition.Rarity.TextColor;
            currentRewardDescLabel.effectColor = definition.Rarity.TextShadowColor;
        }
    }

    private void Update()
    {
        var currentEvent = GGEventManager.GetCurrentEvent();
        if ( gameObject.activeSelf
             && currentEvent != null )
        {
            // The countdown text is rebuilt every frame while this object's own active flag is set
            // and an event exists.
            timeLeftLabel.text = GGEventDefinition.FormatTimeSpan( currentEvent.GetTimeUntilEventEnds() );
        }
    }

    /// <summary>
    /// Updates the progress bar from a starting tier, a current amount of progress and the maximum amount the current tier can hold
    /// </summary>
    /// <param name="currentTierIndex"></param>
    /// <param name="currentResourceAmount"></param>
    /// <param name="tierTargetResourceAmount"></param>
    public void SetProgress( int currentTierIndex, int currentResourceAmount, int tierTargetResourceAmount )
    {
        currentTier = currentTierIndex;
        // A tier counts as completed only when the amount exactly equals the target; an amount
        // above the target is not treated as completed.
        isCurrentTierCompleted = ( currentResourceAmount == tierTargetResourceAmount );

        progressLabel.text = string.Format( "{0}/{1}", currentResourceAmount, tierTargetResourceAmount );
        // The fill covers every finished section plus the fraction of the current one. With
        // dividerDistance 125, tier 2 and 30/60, that is 250 + 62.5, floored to 312.
        progressFillImage.width =
            Mathf.FloorToInt( dividerDistance * currentTierIndex +
            ( float ) currentResourceAmount / tierTargetResourceAmount * dividerDistance );
        // The clamp keeps an overflowing amount from stretching the fill past the bar.
        progressFillImage.width = Mathf.Min( progressFillImage.width, progressFullWidth );
        // The fill is positioned by its center, so adding half its width keeps its left edge at
        // the bar's start. A 312-wide fill on a 500 bar centers at -250 + 156 = -94.
        progressFillImage.transform.localPosition = new Vector2( -progressFullWidth / 2f + progressFillImage.width / 2f, 0 );

        SetActiveReward( currentTier, isCurrentTierCompleted );
    }

    /// <summary>
    /// Sums the segment values before the given tier. For segments {10, 20, 30}, tier 2 gives 30
    /// and tier 0 gives 0.
    /// </summary>
    private int GetTotalResourceUntilTier( int tier )
    {
        return _tierSegments.Take( tier ).Sum();
    }


    /// <summary>
    /// Marks discs before the tier as completed, and marks the tier itself completed only when the
    /// flag is set. It highlights the tier only while it is still open, then shows the tier's
    /// reward in the detail panel and moves the arrow under its disc. It returns early while no
    /// discs exist, for example if Show runs before Init.
    /// </summary>
    private void SetActiveReward( int tier, bool isCurrentTierCompleted )
    {
        if ( rewardDiscs == null )
        {
            return;
        }

        for ( int i = 0; i < rewardDiscs.Length; i++ )
        {
            if ( i < tier || i == tier && isCurrentTierCompleted != false )
            {
                // previously completed tiers
                rewardDiscs[ i ].ShowCompleted();
            }
            else
            {
                // future tiers
                rewardDiscs[ i ].ShowUncompleted();
            }

            if ( i == tier && !isCurrentTierCompleted )
            {
                // currently active tier
                rewardDiscs[ i ].Highlight();
            }
            else
            {
                rewardDiscs[ i ].RemoveHighlight();
            }
        }


        // Now reflect in the label
        bool wasAllCompleted = ( tier >= _rewardIds.Length ); // all tiers completed

        // A tier index at or past the reward count leaves no reward to point at. The arrow is
        // hidden and the detail panel is left as it was.
        NGUITools.SetActive( arrowWidget.gameObject, !wasAllCompleted );

        if ( wasAllCompleted == true )
        {
            return;
        }

        string rewardId = _rewardIds[ tier ];

        // An id with no definition only hides the image; the name and description labels keep
        // their previous text.
        if ( !MatchObjectDefinition.Definitions.ContainsKey( rewardId ) )
        {
            currentRewardImage.enabled = false;
        }
        else
        {
            MatchObjectDefinition definition = MatchObjectDefinition.Definitions[ rewardId ];
            SetSelectedRewardText( definition );

            // The icon and arrow update only after the prefab loads. The null checks cover the
            // dialog being destroyed or the prefab being missing, and in either case the image
            // keeps its previous state.
            PrefabDB.GetPrefabAsync<GameObject>( rewardId, ( prefab ) =>
            {
                if ( currentRewardImage != null && prefab != null )
                {
                    currentRewardImage.enabled = true;
                    var rewardDrawnObject = DrawnObject.CreateIcon_ForNGUI( rewardId, currentRewardImage );
                    Globals.RemoveShadows( rewardDrawnObject );
                    // move arrow under reward
                    arrowWidget.transform.position =
                        new Vector2( rewardDiscs[ tier ].transform.position.x, arrowWidget.transform.position.y );
                }
            } );
        }
    }


    public void Show()
    {
        // The button reads Play only when events are unlocked and the player is not already in the
        // event's level. OnAffirmativeButtonClick applies the same test before entering the event.
        if ( GGEventManager.AreEventsUnlockedForPlayer()
             && Game.Instance.CurrentLevel?.ID != GGEventManager.GetCurrentEvent().GetLevelId() )
        {
            buttonLabel.text = ScriptLocalization.Script.Level_Play;
        }
        else
        {
            buttonLabel.text = ScriptLocalization.Script.Button_Okay;
        }

        // The entry requirement notice is shown only while events are locked for the player.
        entryRequirement.SetActive( !GGEventManager.AreEventsUnlockedForPlayer() );

        // Re-applies the tier state stored by the last SetProgress, so the discs and arrow match
        // it.
        SetActiveReward( currentTier, isCurrentTierCompleted );

        if ( transitioner == null )
        {
            // When no transitioner is assigned, it is taken from this object on first Show.
            transitioner = GetComponent<Component_NGUI_UITransition>();
        }
        transitioner.Show();
    }

    public void Hide()
    {
        transitioner.Hide();
    }

    public void OnAffirmativeButtonClick()
    {
        // The dialog is hidden in every case. When events are locked or the player is already in
        // the event level, the click does nothing more.
        Hide();

        if ( GGEventManager.AreEventsUnlockedForPlayer() )
        {
            if ( Game.Instance.CurrentLevel?.ID != GGEventManager.GetCurrentEvent().GetLevelId() )
            {
                GGEventManager.EnterEvent();
            }
        }
    }

    public void OnCancelButtonClick()
    {
        Hide();

        // The funnel analytics event is tagged with the current event's name and "confirm_cancel".
        GGAnalyticsHelper.SendEventFunnelEvent( GGEventManager.GetCurrentEvent().GetEventName(), "confirm_cancel" );
    }
}
