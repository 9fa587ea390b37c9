using System.Collections.Generic;
using UnityEngine;

public class ScrollItem_ItemDiscovered : MonoBehaviour
{
    // Public reference variables to be set from prefab.
    public GameObject m_lockedStateContainer;
    public GameObject m_unlockedStateContainer;
    public UIWidget m_drawnObjectOrderGuide_Shadow;
    public UIWidget m_drawnObjectOrderGuide_Main;
    public UIWidget m_particleBurstLocatorWidget;
    public Component_NGUI_DrawnObjectIcon m_drawnIcon_main;
    public UILabel m_labelName;
    public UILabel m_itemDesc;
    public UILabel m_labelLevel;
    public UILabel m_labelRarity;
    public UILabel m_questionMarks;
    public GameObject m_tapToUnlock;
    public GameObject m_arrow;
    public GameObject m_rays;
    public GameObject m_baubelIcon;
    public Component_GameObjBaseAnimTween m_baubelPulser;

    // Cached references
    private MatchObjectDefinition m_def = null;
    private bool m_isLastInChain;

    // Member variables
    public DiscoveryItemStateID m_discoveryState;


    /// <summary>
    /// Entry point that configures the item from a definition and must run before any other method,
    /// since they all read m_def. A null definition logs an error and leaves the previous
    /// definition and state untouched.
    /// </summary>
    public void SetInfo(MatchObjectDefinition def, bool isLastInChain)
    {
        if (def == null)
        {
            GuiManager.ErrorMessage("Trying to SetInfo() on a discovery Scroll Item, but MatchObjectDefinition def that was passed in is null!");
            return;
        }

        // The state is kept locally so clicks can be checked against it, and on unlock both this
        // copy and the definition's field are set to Discovered.
        m_discoveryState = def.m_discoveryState;

        m_def = def;
        m_isLastInChain = isLastInChain;

        Init();
    }

    private void Init()
    {
        // The arrow to the next item is hidden only for the final item in the chain.
        m_arrow.SetActive(!m_isLastInChain);

        // Set the 3d drawn icon to look like the object.
        PrefabDB.GetPrefabAsync<GameObject>(m_def.PrefabName,
            delegate (GameObject prefab)
            {
                // The icon is built inside the asynchronous load callback, so it may not exist yet
                // when the code below runs.
                if (prefab != null && m_drawnIcon_main != null)
                {
                    DrawnObject.CreateIcon_ForNGUI(m_def.PrefabName, m_drawnIcon_main);
                }
            }
        );

        // The level label is chosen in priority order: eggs show the egg text; items without a
        // visible level show the hero item text if they are a wonder and are hidden otherwise; all
        // others show a level.
        if (m_def.IsEgg)
        {
            m_labelLevel.enabled = true;
            m_labelLevel.text = I2.Loc.ScriptLocalization.Script.Egg;
        }
        else if (!m_def.HasVisibleLevel)
        {
            if (m_def.IsWonder)
            {
                m_labelLevel.enabled = true;
                m_labelLevel.text = I2.Loc.ScriptLocalization.Script.HeroItem;
            }
            else
            {
                m_labelLevel.enabled = false;
            }
        }
        else
        {
            m_labelLevel.enabled = true;
            // Builds the localized level label, a space, then the number, so a visible level of 3
            // ends with " 3".
            m_labelLevel.text = (I2.Loc.ScriptLocalization.Script.ObjectLevelLabel + (" ") +  m_def.VisibleLevel.ToString());
        }

        // Discovered items go straight to the unlocked view without rays. Every other state shows
        // the locked view, and the tap prompt only applies to JustDiscoveredAndUnlockable.
        if (m_discoveryState == DiscoveryItemStateID.Discovered)
        {
            ShowAsDiscovered(false);
        }
        else
        {
            // Other undiscovered states keep whatever question-mark text the prefab has.
            if (m_discoveryState == DiscoveryItemStateID.JustDiscoveredAndUnlockable)
            {
                m_questionMarks.text = I2.Loc.ScriptLocalization.Script.Discovery_YouDiscovered;
            }

            // Show this state until tapped on.
            m_tapToUnlock.SetActive(m_discoveryState == DiscoveryItemStateID.JustDiscoveredAndUnlockable);
            m_rays.SetActive(m_discoveryState == DiscoveryItemStateID.JustDiscoveredAndUnlockable);
            m_baubelPulser.enabled = m_discoveryState == DiscoveryItemStateID.JustDiscoveredAndUnlockable;

            m_unlockedStateContainer.SetActive(false);
            m_lockedStateContainer.SetActive(true);
            m_labelRarity.gameObject.SetActive(false);
            m_drawnIcon_main.gameObject.SetActive(false);

            m_baubelIcon.gameObject.SetActive(true);

            UpdateDescriptionState();
        }
    }

    private void UpdateDescriptionState()
    {
        // The description is shown once the item is discovered, or earlier when its place in the
        // chain allows it.
        if (m_discoveryState == DiscoveryItemStateID.Discovered || ShouldShowDescriptionBasedOnChainPosition())
        {
            string shortDescription = m_def.DescriptionShort_Base;

            if (m_def.IsAMonsterDef)
            {
                // Monster definitions replace the base description with two colour-tagged lines
                // for dragon power and camp actions. In NGUI markup, [RRGGBB] starts a colour and
                // [-] ends it.
                shortDescription = I2.Loc.ScriptLocalization.Script.DragonPower + ": [FFF858]" + m_def.DragonPower + "[-]\n";
                shortDescription +=  I2.Loc.ScriptLocalization.Script.CampActionsLabel + ": [EDAEFF]" + m_def.AsMonsterDef.WorkCapacity + "[-]";
            }

            m_itemDesc.gameObject.SetActive(true);
            m_itemDesc.text = "[2B2B2B]" + shortDescription + "[-]";
        }
        else
        {
            m_itemDesc.gameObject.SetActive(false);
        }
    }

    private bool ShouldShowDescriptionBasedOnChainPosition()
    {
        // The first three chain positions always reveal their description, and wonders past that
        // point never do.
        if (m_def.ChainPosition <= 3)
        {
            return true;
        }

        if (m_def.IsWonder)
        {
            return false;
        }

        // For example, ChainPosition 5 looks up the siblings at indices 4 and 3. The description
        // is revealed if either of them is already discovered.
        int parentIndex = m_def.ChainPosition - 1;
        int grandparentIndex = m_def.ChainPosition - 2;

        MatchObjectDefinition parent = DiscoveryChain.GetChainSiblingAtIndex(m_def, parentIndex);
        MatchObjectDefinition grandparent = DiscoveryChain.GetChainSiblingAtIndex(m_def, grandparentIndex);

        if ((parent != null && parent.m_discoveryState == DiscoveryItemStateID.Discovered) ||
            (grandparent != null && grandparent.m_discoveryState == DiscoveryItemStateID.Discovered))
        {
            return true;
        }

        return false;
    }

    private void ShowAsDiscovered(bool withRays)
    {
        m_drawnIcon_main.gameObject.SetActive(true);

        m_tapToUnlock.SetActive(false);
        m_rays.SetActive(withRays);
        m_unlockedStateContainer.SetActive(true);
        m_lockedStateContainer.SetActive(false);

        m_labelRarity.gameObject.SetActive(true);
        m_labelName.text = m_def.Name;

        // Adds brackets around the rarity text
        m_def.Rarity.FormatRarityLabel(m_labelRarity, $"({m_def.Rarity.Name})");

        UpdateDescriptionState();

        // When this runs from Init before the asynchronous icon exists, DrawnObj is null and the
        // punch tween is skipped.
        if (m_drawnIcon_main.DrawnObj != null)
        {
            Tween.PunchScale(m_drawnIcon_main.DrawnObj, "ObjectDiscover");
        }
    }

    public void Event_Clicked()
    {
        gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg", "119");
        BrataRen.MergeDragons.GGAnalyticsHelper.SendUIEvent("Discover", "Item");

        // Clicks in any other state only send the two messages above and change nothing.
        if (m_discoveryState == DiscoveryItemStateID.JustDiscoveredAndUnlockable)
        {
            TriggerUnlock();
        }
    }

    private void TriggerUnlock()
    {
        // The sound plays before the state changes, so a repeated click cannot reach here again:
        // after the unlock the state is Discovered.
        TryPlayAudioCueForDiscovery();

        m_drawnIcon_main.gameObject.SetActive(true);
        ShowAsDiscovered(true);
        Globals.CreateParticlesOverUI("ParticleRoot_ChestUnlock", m_particleBurstLocatorWidget, m_rays);

        // Writing the definition's state as well means a later SetInfo with the same definition
        // opens directly in the discovered view.
        m_discoveryState = DiscoveryItemStateID.Discovered;
        m_def.m_discoveryState = DiscoveryItemStateID.Discovered;

        // Removing the item from the new-discovery list is followed by a HUD refresh, so HUD
        // buttons can react to the list's new contents.
        if (Menu_ItemsDiscovered.NewDiscoveryList.Contains(m_def))
        {
            Menu_ItemsDiscovered.NewDiscoveryList.Remove(m_def);
            HUDButtonSpotManager.Instance.UpdateButtonVisibility();
            TryCreateDiscoveryBonus();
        }
        else
        {
            GuiManager.ErrorMessage("The New Discovery List doesn't have just-unlocked item it. NO WAY!");
        }
    }

    private void TryPlayAudioCueForDiscovery()
    {
        // The unlock effect plays on every call. Only the reveal sound is rate-limited by the
        // shared timer on Level.
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Unlock, 1f);

        // On the very first call the timer is null, so a reveal sound always plays. After that, it
        // plays only when the timer reports Done, and the timer is then reset.
        if (Level.TimeUntilCanReplayDiscoverySound == null || Level.TimeUntilCanReplayDiscoverySound.Done)
        {
            // Dragon icons get the dragon reveal sound. All other objects, or a missing icon, get
            // the generic object reveal sound.
            if (m_drawnIcon_main != null && m_drawnIcon_main.DrawnObj != null && m_drawnIcon_main.DrawnObj.IsAMonster)
            {
                Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_DiscoverNewDragonReveal, 1f);
            }
            else
            {
                Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_DiscoverNewObjectReveal, 1f);
            }

            if (Level.TimeUntilCanReplayDiscoverySound != null)
            {
                Level.TimeUntilCanReplayDiscoverySound.Reset();
            }
        }

        // The timer is created lazily after the first reveal rather than reset, because no timer
        // existed to reset.
        if (Level.TimeUntilCanReplayDiscoverySound == null)
        {
            Level.TimeUntilCanReplayDiscoverySound = new Timer(0, 5f, 0);
        }
    }

    private void TryCreateDiscoveryBonus()
    {
    }
}
