/*
 * Shows a modal that lists CRM redeem rewards and grants them when it is dismissed.
 * InitFromDefinition merges payloads that share an id, spawns one tile per id into a grid, wires
 * the arrow, redeem and close buttons, and sends a "visible" analytics event. The arrows slide all
 * tiles three cells at a time, and Update hides tiles that fall outside the edges Awake computes.
 * Both the redeem and the close button call RedeemItems, which gives every payload item, hides the
 * modal and sends "redeemed".
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Services.CRMService;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.Data;
using JetBrains.Annotations;
using UnityEngine;

namespace BrataRen.MergeDragons.UI
{
    public class CRMRedeemItemModal : MonoBehaviour, IModalDialog
    {
        [SerializeField]
        private Elements _elements;

        /// <summary>
        /// Spawned tiles in grid order; paging, masking and Update all iterate this list.
        /// </summary>
        private List<CRMRedeemItemModalElement> NGUI_MenuItems = new List<CRMRedeemItemModalElement>();
        private CRMRedeemModalDefintion _definition;

        private bool _isTweening;
        /// <summary>
        /// Current page of three tiles, starting at 0; NavigateItem raises and lowers it.
        /// </summary>
        private int _pageIndex;
        /// <summary>
        /// Horizontal local bounds set in Awake; a tile counts as visible only when it lies
        /// strictly between them.
        /// </summary>
        private float _leftEdgePos;
        private float _rightEdgePos;

        public void InitFromDefinition(ModalDialogDefinition definition)
        {
            // A definition of any other type leaves the modal unset: no buttons are wired and no
            // tiles are made.
            _definition = definition as CRMRedeemModalDefintion;
            if (_definition == null)
            {
                return;
            }

            // Cleared as soon as a valid definition arrives, before any tile is spawned or
            // anything is redeemed.
            Game.Instance.CheckCRMRedeem = false;

            // aggregate redeem gifts
            Dictionary<string, CRMRedeemPayloadData> dict = new Dictionary<string, CRMRedeemPayloadData>();
            // Merges payloads across all gifts by id, so each id gets one tile; gifts with
            // payloads X×2 and X×3 show a single X tile with amount 5.
            foreach (RedeemGiftData item in _definition.Items)
            {
                foreach (CRMRedeemPayloadData redeemPayloadData in item.payloads)
                {
                    string redeemPayloadId = redeemPayloadData.id;
                    if (dict.ContainsKey(redeemPayloadId))
                    {
                        // A duplicate id gets a new entry holding the summed amount, rather than
                        // an assignment to the stored entry's amount.
                        dict[redeemPayloadId] = new CRMRedeemPayloadData()
                        {
                            id = redeemPayloadId,
                            amount = dict[redeemPayloadId].amount + redeemPayloadData.amount
                        };
                    }
                    else
                    {
                        dict[redeemPayloadId] = redeemPayloadData;
                    }
                }
            }

            // setup buttons
            _elements.leftButton.onClick.Add(new EventDelegate(delegate
            {
                NavigateItem(Direction.Left);
            }));
            _elements.rightButton.onClick.Add(new EventDelegate(delegate
            {
                NavigateItem(Direction.Right);
            }));
            _elements.redeemButton.onClick.Add(new EventDelegate(RedeemItems));
            // Closing does not discard the rewards, because the close button also calls
            // RedeemItems.
            _elements.closeButton.onClick.Add(new EventDelegate(RedeemItems));

            // Clears any tiles left from an earlier call before the new ones are spawned.
            RemoveAllItems();
            // populate items
            foreach (KeyValuePair<string,CRMRedeemPayloadData> pair in dict)
            {
                // Each tile is an instance of the ModalCRMRedeem_Item prefab, parented under the
                // grid object and initialised with the merged payload.
                GameObject go = NGUITools.AddChild(_elements.grid, PrefabDB.GetPrefab("ModalCRMRedeem_Item"));
                var element = go.GetComponent<CRMRedeemItemModalElement>();
                element.Init(pair.Value);
                NGUI_MenuItems.Add(element);
            }

            // Relies on the edges set in Awake, so Awake must already have run.
            ActivateMask();

            SendGGAnalyticEvent("visible");
            
        }

        /// <summary>
        /// Sends the event with each gift ID mapped to the sum of its Amount fields; two gifts with
        /// ID G and amounts 1 and 2 give {G: 3}. It reads the gift-level ID and Amount, not the
        /// payloads shown as tiles.
        /// </summary>
        private void SendGGAnalyticEvent(string type)
        {
            Dictionary<string,int> items = new Dictionary<string, int>();
            
            foreach (RedeemGiftData item in _definition.Items)
            {
                if (items.ContainsKey(item.ID))
                {
                    items[item.ID] += item.Amount;
                }
                else
                {
                    items.Add(item.ID, item.Amount);
                }
            }

            GGAnalyticsHelper.SendCRMRedeemItemEvent(type, items);
        }

        #region Main Methods
        private void Awake()
        {
            // The grid object must carry both components: the widget supplies the visible
            // rectangle and the grid supplies the cell width.
            UIWidget panel = _elements.grid.GetComponent<UIWidget>();
            UIGrid grid = _elements.grid.GetComponent<UIGrid>();

            // NGUI orders localCorners bottom-left, top-left, top-right, bottom-right, so [0].x is
            // the left edge and [2].x the right edge. The left bound is pushed out by half a cell:
            // with edges at -300 and 300 and a cell width of 200, tiles with -400 < x < 300 count
            // as visible.
            Vector3[] corners = panel.localCorners;
            _leftEdgePos = corners[0].x - grid.cellWidth / 2f;
            _rightEdgePos = corners[2].x;
        }

        private void ActivateMask()
        {
            // Tells each live tile whether it is inside the viewport; destroyed tiles compare
            // equal to null and are skipped.
            foreach (var element in NGUI_MenuItems)
            {
                if (element != null)
                {
                    element.ActivateMask(IsInViewport(element.gameObject));
                }
            }
        }

        /// <summary>
        /// Grants from the raw payloads of every gift, so an id that appears in several payloads is
        /// given once per payload and the totals match the merged tiles.
        /// </summary>
        private void RedeemItems()
        { 
            // give items
            foreach (RedeemGiftData item in _definition.Items)
            {
                foreach (CRMRedeemPayloadData redeemPayloadData in item.payloads)
                {
                    string itemID = redeemPayloadData.id;
                    int itemCount = redeemPayloadData.amount;
                    // Creates one object per unit, so an amount of 3 makes three separate save
                    // records.
                    for (int i = 0; i < itemCount; i++)
                    {
                        MatchObjectDefinition def = MatchObjectDefinition.Definitions[itemID];
                        SaveData_DrawnObject obj_SaveData = DrawnObject.Create_SaveData(def);
                        obj_SaveData.m_onTapCostPaid = true;
                        // Outside a home area the object is only queued in the save data; inside
                        // one it is spawned at the screen centre and sent to a free cell or into
                        // an orb, with the impact particle prefab.
                        if (!Game.InAHomeArea)
                        {
                            SaveLoad.AddItemToSavedBringHomeRewards(obj_SaveData);
                        }
                        else
                        {
                            DrawnObject entity = DrawnObject.LoadFromSave_Entity(obj_SaveData, false);
                            entity.SetDrawnPosition(GuiManager.GetScreenCenterInWorldSpace());
                            Globals.JumpDropToFreeMetaCell_OrShoveIntoOrb(entity, true, PrefabDB.GetPrefab("ParticleRoot_ShopBuyImpact"), true, true);
                        }
                    }
                }
            }

            // Hides the modal through the transition component, which must sit on the same object;
            // the analytics event is sent after the hide.
            GetComponent<Component_NGUI_UITransition>().Hide();
            SendGGAnalyticEvent("redeemed");
        }

        /// <summary>
        /// Runs every frame, so tiles moving during a page slide switch on and off as they cross
        /// the edges.
        /// </summary>
        private void Update()
        {
            foreach (var element in NGUI_MenuItems)
            {
                if (element != null)
                {
                    element.gameObject.SetActive(IsInViewport(element.gameObject));
                }
            }
        }

        private void NavigateItem(Direction direction)
        {
            // Ignores presses while a slide is running; the last tile's tween clears the flag.
            if (_isTweening)
            {
                return;
            }

            if (direction == Direction.Left && _pageIndex <= 0)
            {
                return;
            }

            // Pages hold three tiles and the last page index is Count / 3 with integer division,
            // so 7 tiles allow pages 0, 1 and 2. An empty list stops here, which matters because
            // with no tweens nothing would ever clear _isTweening.
            if (direction == Direction.Right && _pageIndex >= NGUI_MenuItems.Count / 3)
            {
                return;
            }

            _isTweening = true;

            for (int i = 0; i < NGUI_MenuItems.Count; i++)
            {
                CRMRedeemItemModalElement element = NGUI_MenuItems[i];
                Vector3 localPos = element.transform.localPosition;

                float cellSize = _elements.grid.GetComponent<UIGrid>().cellWidth;

                // Left moves the tiles right by three cells to reveal earlier ones, and right
                // moves them left; with a cell width of 200, each press shifts them by 600.
                localPos.x = localPos.x + (direction == Direction.Left ? cellSize : -cellSize) * 3;

                LTDescr tweenDescr = LeanTween.moveLocal(element.gameObject, localPos, 0.4f);
                if (i == NGUI_MenuItems.Count - 1)
                {
                    // All tweens share the 0.4 second duration, so the last one to finish marks
                    // the end of the slide.
                    tweenDescr.setOnComplete(delegate { _isTweening = false; });
                }
            }

            _pageIndex += direction == Direction.Left ? -1 : 1;
        }
        private void OnDestroy()
        {
            // Removes the delegates that InitFromDefinition added to the buttons.
            _elements.leftButton.onClick.Clear();
            _elements.rightButton.onClick.Clear();
            _elements.redeemButton.onClick.Clear();
            _elements.closeButton.onClick.Clear();
        }

        private enum Direction
        {
            Left,
            Right,
        }

        /// <summary>
        /// References set in the editor; grid must carry both UIWidget and UIGrid, because Awake
        /// and NavigateItem read them.
        /// </summary>
        [Serializable]
        private struct Elements
        {
            public UIButton leftButton;
            public UIButton rightButton;
            public UIButton redeemButton;
            public UIButton closeButton;
            public GameObject grid;
        }
        #endregion
        #region Useful Methods

        private void RemoveAllItems()
        {
            // Works from the end of the list and then empties it, so a later InitFromDefinition
            // starts with no tracked tiles.
            for (int i = NGUI_MenuItems.Count - 1; i >= 0; i--)
            {
                Destroy(NGUI_MenuItems[i]);
            }
            NGUI_MenuItems.Clear();
        }


        private bool IsInViewport([NotNull] GameObject item)
        {
            Vector3 localPos = item.transform.localPosition;
            // The bounds are strict, so a tile sitting exactly on an edge counts as outside.
            return localPos.x > _leftEdgePos && localPos.x < _rightEdgePos;
        }
        #endregion
    }
}
