using System.Collections;
using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using UnityEngine;

public class HUD_EventOfferButton : MonoBehaviour
{
    public GameObject Button;
    public UILabel TimeLabel;

    string _currentSpriteName = null;

    private void OnEnable()
    {
        SetActiveState(false);
        StartCoroutine(Refresh());
    }

    private IEnumerator Refresh()
    {
        while (true)
        {
            if (ShouldAppear())
            {
                SetActiveState(true);
                UpdateSprite();
                UpdateTime();
            }
            else
            {
                SetActiveState(false);
            }

            yield return new WaitForSeconds(1f);
        }
    }

    private static bool ShouldAppear()
    {
        //don't appear if player haven't met the minimum milestone level for Events yet.
        //given that the code in this UI element runs on a corutine that refresh every 1 second.

        //we verify two conditions that define if we should show a timed offer for event or not:
        //1. The check happens when player is within the event level? show it.
        //2. same if player is in the active event live countdown state? show it.

        if (Game.NoPurchaseModeOn)
        {
            return false;
        }

        var offer = GGTimedEventOfferManager.GetCurrentOffer();

        if (offer == null)
        {
            return false;
        }

        var currentLevelId = Game.Instance.CurrentLevel?.ID;

        if (string.IsNullOrEmpty(currentLevelId))
        {
            return false;
        }

        if (!GGEventManager.AreEventsUnlockedForPlayer())
        {
            return false;
        }

        if (!GGEventManager.IsEventLoaded())
        {
            return false;
        }

        var ggEvent = GGEventManager.GetCurrentEvent();

        if (ggEvent == null)
        {
            return false;
        }

        if (ggEvent.GetEventState() != GGEventDefinition.EventState.Live)
        {
            return false;
        }

        //do not show for users who had already purchased the timed offer of a given event.
        if (ShopSaveManager.DidPurchaseEventTimedOffer(GGTimedEventOfferManager.GetUniqueEventIdForTimedOffer(ggEvent)))
        {
            return false;
        }

        if (!Game.InHomeCampArea || !GGEventManager.HasEventBeenStarted(ggEvent))
        {

            //verify if the level is the event level too because player might be in other place
            //within the event world too and we want to aim at event level only.
            if (currentLevelId != ggEvent.GetLevelId())
            {
                return false;
            }
        }

        var rewards = GGTimedEventOfferManager.GetCurrentOffer();

        if (rewards == null)
        {
            return false;
        }

        //When user is within the main Hud area (camp area) event special rewards that might be awarded within the event level
        //(like an special pet) should not be shown. This is so to enforce CRO testing more controlled definition of control groups.
        if (Game.InHomeCampArea)
        {
            if (
            rewards.Any(r => r.isInEventLevel && !r.IsEventCurrency())
                )
            {
                return false;
            }
        }


        return true;
    }

    private void SetActiveState(bool isActive)
    {
        if (Button.activeSelf != isActive)
        {
            Button.SetActive(isActive);

            //if the method has being called then make sure that the grid is refreshed - since
            //otherness the button will overlap other elements and at times it might lose its own interactions
            //and pass through to other underneath elements.
            var grid = GetComponent<UIGrid>();

            if (grid != null)
            {
                grid.Reposition();
            }
        }
    }

    public void OnClick()
    {
        GGAnalyticsHelper.SendStoreFunnelEvent("event_offer", "storeOpen", null, -1, !Game.InAHomeArea ? "event" : "camp");
        PopupManager.Show("ModalTimedOffer");
    }

    private void UpdateSprite()
    {
        var ggEvent = GGEventManager.GetCurrentEvent();

        var spriteName = ggEvent.GetEventTimedOfferIconSpriteName();

        if (_currentSpriteName == spriteName)
        {
            return;
        }

        _currentSpriteName = spriteName;

        var normalButton = Button.GetComponent<UIButton>();

        if (normalButton != null)
        {
            normalButton.normalSprite = spriteName;
        }



        //button sprite
        var atlasPath = ggEvent.GetEventAtlasName();

        if (string.IsNullOrEmpty(atlasPath))
        {
            return;
        }

        PrefabDB.GetPrefabAsync<GameObject>(atlasPath, (prefab) =>
            {
                var button = Button.GetComponent<UISprite>();

                if (button != null)
                {
                    button.atlas = prefab.GetComponent<UIAtlas>();
                    button.spriteName = spriteName;
                }
            });
        
    }

    private void UpdateTime()
    {
        var ggEvent = GGEventManager.GetCurrentEvent();
        var timeSpan = ggEvent.GetTimeUntilEventEnds();
        TimeLabel.text = GGEventDefinition.FormatTimeSpanWithUnits(timeSpan);
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }
}
