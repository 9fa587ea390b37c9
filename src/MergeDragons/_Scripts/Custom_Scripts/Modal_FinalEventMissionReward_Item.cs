/*
 * Renders one reward slot of the final mission popup. SetItem picks one of three displays: soft
 * currency with a coin icon, event currency with a sprite loaded from the event's atlas, or a
 * regular object icon with its level. It then sets the amount and the location badges.
 */
using BrataRen.MergeDragons;
using UnityEngine;

namespace BrataRen.MergeDragons.Components
{
    public class Modal_FinalEventMissionReward_Item : MonoBehaviour
    {
        public Component_NGUI_DrawnObjectIcon DrawnObjectIcon;
        public UISprite SpriteIcon;
        public GameObject LevelContainer;
        public UILabel Level;
        public UILabel ItemName;
        public UILabel ItemAmount;
        
        public GameObject UniqueBadge;
        public GameObject DoubleBadge;
        public GameObject CampBadge;
        public GameObject EventLevelBadge;


        /// <summary>
        /// Event-currency rewards return early when there is no current event. In that case the
        /// level, unique, amount and badge settings below are not applied.
        /// </summary>
        public void SetItem(GGEventRewardItem reward)
        {
            if (reward.IsSoftCurrency())
            {
                DrawnObject.CreateIcon_ForNGUI("Category_Coins_Root", DrawnObjectIcon);
                ItemName.text = MatchObjectDefinition.Definitions["Magic_Coin_1_Root"].ChainName;
            }
            else if (reward.IsEventCurrency())
            {
                GGEventDefinition eventDefinition = GGEventManager.GetCurrentEvent();

                if (eventDefinition == null)
                {
                    return;
                }

                string atlasPrefabName = eventDefinition.GetEventAtlasName();

                if (string.IsNullOrEmpty(atlasPrefabName) == false)
                {
                    // The atlas is loaded asynchronously. The callback checks SpriteIcon again
                    // because the widget may have been destroyed before the load finished.
                    PrefabDB.GetPrefabAsync<GameObject>(atlasPrefabName,
                        (atlasObj) => 
                        {
                            if (atlasObj != null && SpriteIcon != null)
                            {
                                SpriteIcon.atlas = atlasObj.GetComponent<UIAtlas>();
                                SpriteIcon.spriteName = eventDefinition.GetEventResourceIconSpriteName();
                            }
                        });
                }

                MatchObjectDefinition definition = MatchObjectDefinition.Definitions[eventDefinition.GetEventResourceId()];

                ItemName.text = definition != null ? definition.ChainName : null;
            }
            else
            {
                MatchObjectDefinition definition = MatchObjectDefinition.Definitions[reward.PrefabName];

                DrawnObject.CreateIcon_ForNGUI(definition.PrefabName, DrawnObjectIcon);
                // Only regular items fill the level label. Whether its container shows is decided
                // by reward.ShowLevel further down.
                Level.text = string.Format("({0} {1})", I2.Loc.ScriptLocalization.Script.ObjectLevelLabel, definition.VisibleLevel);

                ItemName.text = definition.Name;
            }

            LevelContainer.SetActive(reward.ShowLevel);
            UniqueBadge.SetActive(reward.IsUnique);
            ItemAmount.text = string.Format("+{0}", reward.Amount);
            // The amount label is always filled but only shown for amounts above 1. An amount of 5
            // shows "+5", and an amount of 1 is hidden.
            ItemAmount.gameObject.SetActive(reward.Amount > 1);

            // A reward found both in camp and in the event level gets only the combined badge, not
            // the camp or event-level badge.
            if (reward.isInCamp && reward.isInEventLevel)
            {
                DoubleBadge.SetActive(true);
            }
            else if (reward.isInCamp)
            {
                CampBadge.SetActive(true);
            }
            else if (reward.isInEventLevel)
            {
                EventLevelBadge.SetActive(true);
            }
        }
    }
}
