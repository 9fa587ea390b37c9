/*
 * Shows one breed tab. The controller calls Init and the setters, then SetState, and OnTap passes
 * the tab to the stored callback. The state picks which container shows, the DP text colour,
 * whether the name and count are visible, and whether the icon loads. An icon loads only for a
 * non-empty name, a state other than Undiscovered and an active hierarchy; OnEnable retries when
 * the tab becomes active later. Icons are created with the same flag the item view passes for
 * eggs.
 */
using System;
using I2.Loc;
using UnityEngine;

namespace BrataRen.MergeDragons.DragonBook
{
    public class DragonBookTabView : MonoBehaviour
    {
        [SerializeField]
        private GameObject activeContainer;
        [SerializeField]
        private GameObject inactiveContainer;
        [SerializeField]
        private GameObject undiscoveredContainer;

        [SerializeField]
        private GameObject newBadge;
        [SerializeField]
        private GameObject eventBadge;
        [SerializeField]
        private GameObject dpContainer;
        [SerializeField]
        private GameObject mergeIndicator;

        [SerializeField] private UISprite border;
        [SerializeField] private UISprite background;
        [SerializeField]
        private Component_NGUI_DrawnObjectIcon icon;
        [SerializeField]
        private UILabel breedName;
        [SerializeField]
        private UILabel dpAmount;
        [SerializeField]
        private UILabel itemCount;
        private string iconName;

        private Action<DragonBookTabView> tapCallback;

        /// <summary>
        /// DP text colour: dark for the focused tab, light for every other state.
        /// </summary>
        private static Color focusedDPColor = new Color(0f, 0.41f, 0f);
        private static Color unfocusedDPColor = new Color(0.56f, 0.92f, 0.59f);

        public string id { get; private set; }
        /// <summary>
        /// Defaults to Focused, the first enum value, until SetState runs, so ShouldLoadIcon treats
        /// a fresh tab as discovered.
        /// </summary>
        public State state { get; private set; }

        private void Awake()
        {
            icon.gameObject.SetActive(false);
        }

        /// <summary>
        /// Retries a load that was skipped while the tab was inactive, unless an icon already
        /// exists.
        /// </summary>
        private void OnEnable()
        {
            if (ShouldLoadIcon() && !icon.HasDrawnObject)
            {
                LoadIcon(iconName);
            }
        }

        private void OnDestroy()
        {
            this.tapCallback = null;
        }

        public void Init(string id, Action<DragonBookTabView> tapCallback)
        {
            this.id = id;
            this.tapCallback = tapCallback;
        }

        public void SetNewBadge(bool hasNew)
        {
            newBadge.SetActive(hasNew);
        }

        public void SetEventBadge(bool isEvent)
        {
            eventBadge.SetActive(isEvent);
        }

        public void SetBorder(string name)
        {
            border.spriteName = name;
            background.spriteName = name;
        }

        public void SetBreed(string localizedBreed, Color color)
        {
            breedName.text = localizedBreed;
            breedName.color = color;
        }

        public void SetItemCount(int numberOfItemsInTab)
        {
            // Example: 4 items shows "x4".
            itemCount.text = "x" + numberOfItemsInTab.ToString();
        }

        public void SetDragonPower(int dragonPower)
        {
            dpAmount.text = dragonPower.ToString();
        }

        /// <summary>
        /// Undiscovered shows only its container and hides DP, name, count and icon. Focused hides
        /// the count, which shows only when Unfocused.
        /// </summary>
        public void SetState(State state)
        {
            this.state = state;

            this.activeContainer.SetActive(state == State.Focused);
            this.inactiveContainer.SetActive(state == State.Unfocused);
            this.undiscoveredContainer.SetActive(state == State.Undiscovered);
            this.dpContainer.SetActive(state != State.Undiscovered);
            this.dpAmount.color = state == State.Focused ? focusedDPColor : unfocusedDPColor;

            this.breedName.gameObject.SetActive(state != State.Undiscovered);

            this.itemCount.gameObject.SetActive(state == State.Unfocused);

            // Unlike OnEnable and SetIcon, this does not check HasDrawnObject, so it creates an
            // icon each time it qualifies.
            if (ShouldLoadIcon())
            {
                LoadIcon(this.iconName);
            }
            else
            {
                this.icon.gameObject.SetActive(false);
            }
        }

        public void SetIcon(string name)
        {
            // Loads only when the name changes; an unchanged name keeps the current icon.
            if (this.iconName != name)
            {
                this.iconName = name;
                if (ShouldLoadIcon())
                {
                    LoadIcon(this.iconName);
                }
            }
        }

        public void SetIsMergeable(bool value)
        {
            mergeIndicator.SetActive(value);
        }

        public void OnTap()
        {
            if (this.tapCallback != null)
            {
                this.tapCallback(this);
            }
        }

        private bool ShouldLoadIcon()
        {
            // An inactive tab cannot load; OnEnable covers that case when it becomes active.
            return !string.IsNullOrEmpty(this.iconName) && this.state != State.Undiscovered && this.gameObject.activeInHierarchy;
        }

        private void LoadIcon(string prefabName)
        {
            if (!string.IsNullOrEmpty(prefabName))
            {
                // The icon object is activated before creation, since Awake starts it hidden.
                if (!this.icon.gameObject.activeSelf)
                {
                    this.icon.gameObject.SetActive(true);
                }
                DrawnObject.CreateIcon_ForNGUI(prefabName, this.icon, true);
            }
        }
        /// <summary>
        /// Focused is the active tab, Unfocused is any other discovered breed, and Undiscovered
        /// hides the breed's details.
        /// </summary>
        public enum State
        {
            Focused,
            Unfocused,
            Undiscovered
        }
    }
}
