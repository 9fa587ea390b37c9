/*
 * Runs the dragon book dialog's view side: it instantiates tab and item prefabs into NGUI grids,
 * fills the stat labels and strip sprite, and tracks which tab is focused. A controller, built on
 * the first show, drives it by calling InitTabs and RefreshItems to get fresh view arrays. It then
 * finds views through GetTab and GetItem, which search those same arrays, so lookups only work
 * once the arrays exist. A GyroReflectionOffsetController on the same object is enabled and
 * disabled with the dialog and is given frame objects per item.
 */
using BrataRen.MergeDragons.Components;
using I2.Loc;
using UnityEngine;

namespace BrataRen.MergeDragons.DragonBook
{
    public class DragonBookView : MonoBehaviour, IModalDialog
    {
        [SerializeField] private GameObject tabPrefab;
        [SerializeField] private GameObject itemPrefab;
        [SerializeField] private GameObject tabContainer;
        [SerializeField] private GameObject contentContainer;
        [SerializeField] private UISprite stripSprite;
        [SerializeField] private UIGrid tabGrid;
        [SerializeField] private UIGrid contentGrid;
        [SerializeField] private UILabel titleLabel;
        [SerializeField] private UILabel discoveriesLabel;
        [SerializeField] private UILabel dragonPowerLabel;
        [SerializeField] private UIScrollView tabScrollView;
        [SerializeField] private UIScrollView contentScrollView;

        /// <summary>
        /// Set by InstantiateTabs and InstantiateItems and null until then; ClearItems puts items
        /// back to null.
        /// </summary>
        private DragonBookTabView[] tabs;
        private DragonBookItemView[] items;
        /// <summary>
        /// The single tab in Focused state, or null before the first accepted SwitchTab.
        /// </summary>
        private DragonBookTabView activeTab;
        /// <summary>
        /// Created by the first InitFromDefinition and reused whenever the same dialog is shown
        /// again.
        /// </summary>
        private DragonBookController _controller;

        private void OnEnable()
        {
            // Both this and OnDisable assume a GyroReflectionOffsetController sits on this
            // GameObject.
            gameObject.GetComponent<GyroReflectionOffsetController>().EnableGyroscope();
        }

        private void OnDisable()
        {
            gameObject.GetComponent<GyroReflectionOffsetController>().DisableGyroscope();
        }

        /// <summary>
        /// The definition argument is not read; every show goes through the controller.
        /// </summary>
        public void InitFromDefinition(ModalDialogDefinition definition)
        {
            if (_controller == null)
            {
                _controller = new DragonBookController(this);
            }

            _controller.Show();
        }

        public DragonBookTabView[] InitTabs(int tabCount)
        {
            return InstantiateTabs(tabCount);
        }

        /// <summary>
        /// Old item objects are destroyed before new ones are made, so the items array only ever
        /// holds the latest batch.
        /// </summary>
        public DragonBookItemView[] RefreshItems(int itemCount)
        {
            ClearItems();
            return InstantiateItems(itemCount);
        }

        public void SetStats(int dragonPower, int discovered)
        {
            // Each label is the localized prefix, a colon, a space and the number, so 12
            // discoveries ends in ": 12".
            dragonPowerLabel.text = ScriptLocalization.Script.TotalDragonPower + ": " + dragonPower.ToString();
            discoveriesLabel.text = ScriptLocalization.Script.DragonBook_Discoveries + ": " + discovered.ToString();
        }

        public void SetStrip(string name)
        {
            stripSprite.spriteName = name;
        }

        /// <summary>
        /// Only an Unfocused tab other than the active one can take focus. In either rejected case
        /// the current active tab is returned unchanged, and it may still be null.
        /// </summary>
        public DragonBookTabView SwitchTab(DragonBookTabView tabView)
        {
            if (activeTab == tabView)
            {
                return activeTab;
            }

            if (tabView.state != DragonBookTabView.State.Unfocused)
            {
                return activeTab;
            }

            // The old tab is unfocused first, so this method never leaves two tabs Focused.
            if (activeTab != null)
            {
                activeTab.SetState(DragonBookTabView.State.Unfocused);
            }

            activeTab = tabView;
            activeTab.SetState(DragonBookTabView.State.Focused);
            return activeTab;
        }

        public DragonBookItemView[] GetItems()
        {
            return items;
        }

        /// <summary>
        /// Linear search that returns the first item with a matching id, or null if none matches.
        /// RefreshItems must have run first, because a null array throws here.
        /// </summary>
        public DragonBookItemView GetItem(ulong guid)
        {
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i].id == guid)
                {
                    return items[i];
                }
            }

            return null;
        }

        public DragonBookTabView GetTab(string id)
        {
            for (int i = 0; i < tabs.Length; i++)
            {
                if (tabs[i].id == id)
                {
                    return tabs[i];
                }
            }

            return null;
        }

        /// <summary>
        /// There is no bounds check, so an index outside 0..tabs.Length-1 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public DragonBookTabView GetTab(int index)
        {
            return tabs[index];
        }

        public DragonBookTabView[] GetTabs()
        {
            return tabs;
        }

        public DragonBookTabView GetActiveTab()
        {
            return activeTab;
        }

        private void OnDestroy()
        {
            _controller.Destroy();
        }

        /// <summary>
        /// Sends a fixed message through gmTerminator, then hides the dialog through its transition
        /// component instead of destroying it.
        /// </summary>
        public void OnClose()
        {
            gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg", "131");
            GetComponent<Component_NGUI_UITransition>().Hide();
        }

        public void UpdateGyroTextures(DragonBookItemView view)
        {
            SetFrameObjects(GetRarityFrameObject(view));
        }

        /// <summary>
        /// Premium and Event breeds use the gold frame and Rare uses the silver one. Any other
        /// rarity gets null, so SetFrameObjects returns without touching the gyro textures.
        /// </summary>
        private static GameObject GetRarityFrameObject(DragonBookItemView view)
        {
            switch (view.breedRarity)
            {
                case RarityID.Premium:
                case RarityID.Event:
                    return view.frameGold;
                case RarityID.Rare:
                    return view.frameSilver;
            }

            return null;
        }

        /// <summary>
        /// The parameter shadows the component's own gameObject, which is why the gyro controller
        /// is fetched through this.gameObject.
        /// </summary>
        private void SetFrameObjects(GameObject gameObject)
        {
            if (gameObject == null)
            {
                return;
            }

            var Go = new GameObject[gameObject.transform.childCount];
            for (int i = 0; i < Go.Length; i++)
            {
                Go[i] = gameObject.transform.GetChild(i).gameObject;
            }

            this.gameObject.GetComponent<GyroReflectionOffsetController>().InitTextures(Go);
        }

        private void ClearItems()
        {
            if (items == null)
            {
                return;
            }

            for (int i = 0; i < items.Length; i++)
            {
                // Destroy only takes effect after the current frame, so the item is deactivated
                // first to hide it at once.
                items[i].gameObject.SetActive(false);
                Destroy(items[i].gameObject);
            }

            items = null;
        }

        private DragonBookTabView[] InstantiateTabs(int count)
        {
            tabs = new DragonBookTabView[count];
            for (int i = 0; i < count; i++)
            {
                var obj = Instantiate(tabPrefab);
                obj.transform.SetParent(tabContainer.transform);
                // SetParent keeps world-space transforms by default, which can change local scale
                // under a scaled container, so the scale is reset to one.
                obj.transform.localScale = Vector3.one;
                tabs[i] = obj.GetComponent<DragonBookTabView>();
            }

            tabGrid.enabled = true;
            return tabs;
        }

        private DragonBookItemView[] InstantiateItems(int count)
        {
            items = new DragonBookItemView[count];
            for (int i = 0; i < items.Length; i++)
            {
                var obj = Instantiate(itemPrefab);
                obj.transform.SetParent(contentContainer.transform);
                obj.transform.localScale = Vector3.one;
                items[i] = obj.GetComponent<DragonBookItemView>();
            }

            contentGrid.enabled = true;
            // The new items are laid out at once and the scroll view is moved back to its start,
            // so a refreshed list does not keep the old scroll offset.
            contentGrid.Reposition();
            contentScrollView.SetDragAmount(0, 0, false);
            return items;
        }
    }
}
