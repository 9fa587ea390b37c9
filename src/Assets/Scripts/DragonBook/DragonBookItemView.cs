/*
 * Shows one dragon book entry. The controller calls Init, SetRarityFrame, SetIcon, SetTexts and
 * the visibility setters, and the UI buttons call OnInfo, OnMerge and OnRename, which pass this
 * view to the stored callbacks. An icon is created only while the icon component holds no drawn
 * object. Update shows it only while the entry's x position lies between the screen edges captured
 * in Awake, so entries scrolled sideways off screen keep it hidden. Created icons are scaled by
 * visible level and have their shadows turned off.
 */
using System;
using I2.Loc;
using UnityEngine;

namespace BrataRen.MergeDragons.DragonBook
{
    public class DragonBookItemView : MonoBehaviour
    {
        /// <summary>
        /// Set by the controller before SetRarityFrame; not read inside this class.
        /// </summary>
        public RarityID breedRarity;
        public GameObject frameGold;
        public GameObject frameSilver;

        [SerializeField]
        private UILabel nameLabel;
        [SerializeField]
        private UILabel levelLabel;
        [SerializeField]
        private UILabel dragonPowerLabel;
        [SerializeField]
        private GameObject mergeButton;
        [SerializeField]
        private UILabel mergeButtonLabel;
        [SerializeField]
        private GameObject levelContainer;
        [SerializeField]
        private GameObject renameContainer;
        [SerializeField]
        private GameObject dragonPowerContainer;

        [SerializeField]
        private Component_NGUI_DrawnObjectIcon icon;

        private Action<DragonBookItemView> infoCallback;
        private Action<DragonBookItemView> mergeCallback;
        private Action<DragonBookItemView> renameCallback;

        /// <summary>
        /// Icon scales by visible level: levels 2 and 8 use the level 2 scale, 3 and 9 the level 3
        /// scale, 4 and 10 the level 4 scale, and all other levels the level 1 scale.
        /// </summary>
        private const float k_LEVEL_1_SCALE = 0.6f;
        private const float k_LEVEL_2_SCALE = 0.8f;
        private const float k_LEVEL_3_SCALE = 1f;
        private const float k_LEVEL_4_SCALE = 1.2f;
        
        // icon data
        private string iconName;
        /// <summary>
        /// Set to true once LoadIcon creates an icon and never cleared here; Update requires it
        /// before showing the icon.
        /// </summary>
        private bool _iconLoaded;
        
        // for update icons that are visible
        private float _leftEdge;
        private float _rightEdge;
        
        /// <summary>
        /// Guid of the shown object; the controller uses it as the key for DrawnObject.GuidMap and
        /// for book items.
        /// </summary>
        public ulong id { get; private set; }

        /// <summary>
        /// The icon starts hidden. The screen edges are read once from the main UI camera, so a
        /// later change of camera or screen size is not picked up.
        /// </summary>
        private void Awake()
        {
            icon.gameObject.SetActive(false);
            var corners = NGUITools.GetWorldCorners(UICamera.mainCamera);
            _leftEdge = corners[0].x;
            _rightEdge = corners[2].x;
        }

        private void Update()
        {
            // SetActive is called only when the wanted state differs from the current one.
            var shouldBeActive = _iconLoaded && IsInViewport();
            if (icon.gameObject.activeSelf != shouldBeActive)
            {
                icon.gameObject.SetActive(shouldBeActive);
            }
        }

        /// <summary>
        /// Only x is tested, so an entry above or below the screen still counts as visible; an
        /// entry exactly on an edge counts as outside.
        /// </summary>
        private bool IsInViewport()
        {
            var pos = transform.position;
            var isAfterLeftEdge = pos.x > _leftEdge;
            var isBelowRightEdge = transform.position.x < _rightEdge;
            return isAfterLeftEdge && isBelowRightEdge;
        }

        private void OnDestroy()
        {
            this.infoCallback = null;
            this.mergeCallback = null;
            this.renameCallback = null;
        }

        public void Init(ulong id, Action<DragonBookItemView> infoCallback, Action<DragonBookItemView> mergeCallback, Action<DragonBookItemView> renameCallback)
        {
            this.id = id;
            this.infoCallback = infoCallback;
            this.mergeCallback = mergeCallback;
            this.renameCallback = renameCallback;
        }

        public void SetRarityFrame(RarityID rarity)
        {
            // Only the last branch turns frames off; the Premium/Event branch turns on gold and
            // the Rare branch turns on silver without hiding the other.
            if (rarity == RarityID.Premium || rarity == RarityID.Event)
            {
                frameGold.SetActive(true);
            }
            else if (rarity == RarityID.Rare)
            {
                frameSilver.SetActive(true);
            }
            else
            {
                frameGold.SetActive(false);
                frameSilver.SetActive(false);
            }
        }

        /// <summary>
        /// Works only when the name changes. If the icon component already holds a drawn object,
        /// the new name is stored but no icon is loaded.
        /// </summary>
        public void SetIcon(string name, DragonBookItem.Type type)
        {
            if (iconName != name)
            {
                iconName = name;
                if (ShouldLoadIcon())
                {
                    LoadIcon(iconName, type);
                }
            }
        }

        public void SetName(string name)
        {
            // A null or empty name shows k_NO_NAME_FLAG instead.
            nameLabel.text = !string.IsNullOrEmpty(name) ? name : Modal_SetDragonName.k_NO_NAME_FLAG;
        }

        public void SetTexts(string name, int level, int dragonPower, int mergeCount)
        {
            nameLabel.text = !string.IsNullOrEmpty(name) ? name : Modal_SetDragonName.k_NO_NAME_FLAG;
            // The localized label is a format string; its {0} receives the level.
            levelLabel.text = string.Format(ScriptLocalization.Script.ObjectLevelLabel_WithNumber, level);
            dragonPowerLabel.text = dragonPower.ToString();
            // Built from fixed text, e.g. a mergeCount of 5 gives "Merge 5!".
            mergeButtonLabel.text = $"Merge {mergeCount}!";
        }

        public void SetRenameVisibility(bool isVisible)
        {
            renameContainer.SetActive(isVisible);
        }

        public void SetLevelVisibility(bool isVisible)
        {
            levelContainer.SetActive(isVisible);
        }

        /// <summary>
        /// Also sets the power container to the opposite state; call SetDragonPowerVisibility
        /// afterwards to override it.
        /// </summary>
        public void SetMergeButtonVisibility(bool isVisible)
        {
            dragonPowerContainer.SetActive(!isVisible);
            mergeButton.SetActive(isVisible);
        }

        public void SetDragonPowerVisibility(bool isVisible)
        {
            dragonPowerContainer.SetActive(isVisible);
        }

        private bool ShouldLoadIcon()
        {
            return !string.IsNullOrEmpty(iconName) && !icon.HasDrawnObject;
        }

        /// <summary>
        /// _iconLoaded is set before creation, so Update may show the icon on the next frame.
        /// </summary>
        private void LoadIcon(string prefabName, DragonBookItem.Type type)
        {
            if (!string.IsNullOrEmpty(prefabName))
            {
                _iconLoaded = true;
                
                // Load prefab & create icon
                var isEgg = type == DragonBookItem.Type.Egg;
                var iconObj = DrawnObject.CreateIcon_ForNGUI(prefabName, icon, isEgg);

                // Scale icon
                SetDragonScaleBasedOnLevel(iconObj);

                // Remove shadows that already rendered
                RemoveShadows(iconObj);
            }
        }
        
        /// <summary>
        /// Shadow companions are searched from the icon's grandparent down, including inactive
        /// children.
        /// </summary>
        private void RemoveShadows(DrawnObject iconObj)
        {
            // Remove shadows from rendering
            var shadowCompanions = iconObj.transform.parent.parent.gameObject.GetComponentsInChildren<ShadowCompanion>(true);
            foreach (var shadowCompanion in shadowCompanions)
            {
                shadowCompanion.TurnOffShadow();
            }
        }

        /// <summary>
        /// Example: visible level 9 gives scale 1, level 5 falls to the else branch and gives 0.6.
        /// </summary>
        private void SetDragonScaleBasedOnLevel(DrawnObject iconObj)
        {
            // adjusted scaling
            var visibleLevel = iconObj.Definition.VisibleLevel;
            if (visibleLevel == 2 || visibleLevel == 8)
            {
                icon.SetIconScale(k_LEVEL_2_SCALE);
            }
            else if (visibleLevel == 3 || visibleLevel == 9)
            {
                icon.SetIconScale(k_LEVEL_3_SCALE);
            }
            else if (visibleLevel == 4 || visibleLevel == 10)
            {
                icon.SetIconScale(k_LEVEL_4_SCALE);
            }
            else
            {
                icon.SetIconScale(k_LEVEL_1_SCALE);
            }
        }

        /// <summary>
        /// Does nothing when no callback is set, including after OnDestroy has cleared them.
        /// </summary>
        public void OnInfo()
        {
            infoCallback?.Invoke(this);
        }

        public void OnMerge()
        {
            mergeCallback?.Invoke(this);
        }

        public void OnRename()
        {
            renameCallback?.Invoke(this);
        }
    }
}
