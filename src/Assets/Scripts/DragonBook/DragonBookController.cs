/*
 * Connects the dragon book model to its view. On construction it loads the saved book, creating
 * and saving a first-time save when none exists. It then builds the model, creates one tab per
 * breed and subscribes to static DrawnObject events that keep the model in step as objects spawn,
 * come alive, start merging or are destroyed. Show redraws stats, the active tab's items and all
 * tabs, and sends analytics. Item buttons call back into OnInfo, OnMerge and OnRename; a confirmed
 * merge gathers partners from the world, removes them from the book and starts the match. Destroy
 * must be called, or the static events keep this controller referenced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons.Saving;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine;

namespace BrataRen.MergeDragons.DragonBook
{
    public class DragonBookController
    {
        /// <summary>
        /// Edge sprite shown on the view strip when a breed tab becomes active; Premium and Event
        /// share the gold sprite, and a rarity not listed here makes the indexer in
        /// GetStripSpriteName throw.
        /// </summary>
        private readonly Dictionary<RarityID, string> stripSpriteRarity = new Dictionary<RarityID, string>
        {
            { RarityID.Common, "DragonBookTabBronzeEdge" },
            { RarityID.Premium, "DragonBookTabGoldEdge" },
            { RarityID.Event, "DragonBookTabGoldEdge" },
            { RarityID.Rare, "DragonBookTabSilverEdge" }
        };
        /// <summary>
        /// Border and background sprite for each breed tab, read through GetBorderSpriteName;
        /// Premium and Event again share gold.
        /// </summary>
        private readonly Dictionary<RarityID, string> tabSpriteRarity = new Dictionary<RarityID, string>
        {
            { RarityID.Common, "DragonBookTabBronze" },
            { RarityID.Premium, "DragonBookTabGold" },
            { RarityID.Event, "DragonBookTabGold" },
            { RarityID.Rare, "DragonBookTabSilver" }
        };
        /// <summary>
        /// Breed name colour on tabs: white for Common, the same dark grey for every other listed
        /// rarity; looked up with the indexer, so an unlisted rarity throws.
        /// </summary>
        private readonly Dictionary<RarityID, Color> breedNameColorRarity = new Dictionary<RarityID, Color>
        {
            { RarityID.Common, Color.white },
            { RarityID.Premium, new Color(0.2f, 0.2f, 0.2f) },
            { RarityID.Event, new Color(0.2f, 0.2f, 0.2f) },
            { RarityID.Rare, new Color(0.2f, 0.2f, 0.2f) }
        };

        /// <summary>
        /// Model built from the save in the constructor; every handler below reads and changes this
        /// one instance.
        /// </summary>
        private DragonBook book;
        /// <summary>
        /// Supplied by the caller and used for the whole lifetime of the controller.
        /// </summary>
        private DragonBookView view;

        /// <summary>
        /// Order matters: the book must exist before InitTabs, because the tab count comes from
        /// breedCount. UpdateTabViews then pairs tabs[i] with breeds[i] by index. The events are
        /// subscribed last, so no spawn or destroy handler can run before book and view are set.
        /// </summary>
        public DragonBookController(DragonBookView view)
        {
            // Null means no dragon book has been saved yet; the first-time path seeds one from the
            // current world and saves it right away.
            var save = GGSaveLoad.LoadDragonBook();
            if (save == null)
            {
                // The returned object is the same one just written, so the build below starts from
                // what is on disk.
                save = PersistDragonBookFirstTime();
            }
            this.book = DragonBookBuilder.BuildBook(save);
            this.view = view;

            var breeds = this.book.GetBreeds();

            // Tabs
            var tabs = this.view.InitTabs(this.book.breedCount);

            UpdateTabViews(tabs, breeds);

            // Each subscription here has a matching removal in Destroy; the handlers are instance
            // methods, so the static events hold this controller until then.
            DrawnObject.OnBecomeAlive += OnObjBecomeAlive;
            DrawnObject.OnObjectDestroy += OnObjDestroy;
            DrawnObject.OnObjectSpawn += OnObjSpawn;
            DrawnObject.OnMergeStart += OnMergeStart;
        }

        /// <summary>
        /// Must remove exactly the four handlers added in the constructor.
        /// </summary>
        public void Destroy()
        {
            DrawnObject.OnBecomeAlive -= OnObjBecomeAlive;
            DrawnObject.OnObjectDestroy -= OnObjDestroy;
            DrawnObject.OnObjectSpawn -= OnObjSpawn;
            DrawnObject.OnMergeStart -= OnMergeStart;
        }

        public void Show()
        {
            // Totals come from static game state, not from the book, so they are correct even
            // before any tab is chosen.
            this.view.SetStats(DrawnObject.TotalDragonPower, Monster.GetTotalDragonsDiscovered());

            // initial state
            if (this.view.GetActiveTab() == null)
            {
                // With no active tab, the first Unfocused tab is chosen, which is the first
                // discovered breed; Undiscovered tabs are skipped. If no tab is Unfocused, nothing
                // becomes active and the item list is left alone.
                var initView = this.view.GetTabs().FirstOrDefault(tv => tv.state == DragonBookTabView.State.Unfocused);
                if (initView != null)
                {
                    // Switching also marks the breed seen, sets the strip and may save the book.
                    OnSwitchTab(initView);
                }
            }

            // update active tab
            var activeView = this.view.GetActiveTab();
            if (activeView != null)
            {
                // A tab's id is the breed id given to it in UpdateTabViews, so it selects that
                // breed's items.
                var items = this.book.GetItems(activeView.id);
                var itemViews = this.view.RefreshItems(items.Count);
                UpdateItemViews(items, itemViews);
            }

            // update all tab
            UpdateTabViews(this.view.GetTabs(), this.book.GetBreeds());

            // send analytic
            GGAnalyticsHelper.SendDragonBookEvent(
                this.book.GetBreeds().ToDictionary(e => e.breedId.Substring(e.breedId.LastIndexOf("/")+1), e => this.book.GetCountPerLevel(e.breedId))
            );
        }

        /// <summary>
        /// Fills view i from item i, so items must hold at least views.Length entries; callers size
        /// the views with RefreshItems(items.Count). The merge cache is cleared first, so
        /// GetMergeInfo reflects the current world.
        /// </summary>
        private void UpdateItemViews(List<DragonBookItem> items, DragonBookItemView[] views)
        {
            this.book.ClearMergeInfoCache();

            for (int i = 0; i < views.Length; ++i)
            {
                var vc = views[i];
                var item = items[i];
                // Stored on the item so that OnMerge, which fetches the same item through GetItem,
                // knows whether to merge 3 or 5.
                item.merge = this.book.GetMergeInfo(item.prefab);

                vc.breedRarity = this.book.GetBreed(item.breedId).rarity;
                vc.SetRarityFrame(vc.breedRarity);
                vc.Init(item.guid, OnInfo, OnMerge, OnRename);
                vc.SetIcon(item.prefab, item.type);
                // The label count is 3 only for Merge3 and 5 otherwise, including None, where the
                // merge button is hidden by the next calls.
                vc.SetTexts(item.name, item.level, item.dragonPower, item.merge == DragonBookItem.MergeInfo.Merge3 ? 3 : 5);
                vc.SetLevelVisibility(item.type == DragonBookItem.Type.Dragon);
                // This call also sets the power container to the opposite state; the next call
                // overrides it, so power shows only for dragons that cannot merge.
                vc.SetMergeButtonVisibility(item.merge != DragonBookItem.MergeInfo.None);
                vc.SetRenameVisibility(item.type == DragonBookItem.Type.Dragon);
                vc.SetDragonPowerVisibility(item.type == DragonBookItem.Type.Dragon && item.merge == DragonBookItem.MergeInfo.None);

                // Only the first item view feeds the gyro textures, and only on devices that
                // report a gyroscope.
                if (i == 0 && SystemInfo.supportsGyroscope)
                {
                    // initialize gyro
                    this.view.UpdateGyroTextures(views[i]);
                }
            }
        }

        /// <summary>
        /// Pairs tabs and breeds by index, so breeds must have at least tabs.Length entries. The
        /// active tab is read before the loop so it can keep Focused while every tab is
        /// re-initialised.
        /// </summary>
        private void UpdateTabViews(DragonBookTabView[] tabs, DragonBookTab[] breeds)
        {
            var activeTab = this.view.GetActiveTab();

            this.book.ClearMergeInfoCache();

            for (int i = 0; i < tabs.Length; ++i)
            {
                var breed = breeds[i];
                var tabView = tabs[i];

                // Count, summed dragon power and the mergeable flag of each tab are all derived
                // from this one list.
                var items = this.book.GetItems(breed.breedId);

                tabView.Init(breed.breedId, OnSwitchTab);
                tabView.SetIcon(breed.prefab);
                tabView.SetBorder(GetBorderSpriteName(breed.rarity));
                tabView.SetEventBadge(breed.rarity == RarityID.Event);
                // The New badge shows for a breed that is discovered but not yet opened.
                tabView.SetNewBadge(!breed.isSeen && breed.isDiscovered);
                tabView.SetBreed(breed.breedName, this.breedNameColorRarity[breed.rarity]);
                tabView.SetItemCount(items.Count);
                tabView.SetDragonPower(items.Sum(e => e.dragonPower));
                tabView.SetIsMergeable(items.Any(CanMerge));
                // Reference comparison: only the active tab is Focused; all others get
                // Undiscovered or Unfocused from GetTabState.
                tabView.SetState(tabView == activeTab ? DragonBookTabView.State.Focused : GetTabState(breed));
            }
        }

        /// <summary>
        /// Predicate for the tab's merge indicator. Example: with PreferDragonMerge5 set, a Merge3
        /// item counts as not mergeable; without it, Merge3 and Merge5 both count.
        /// </summary>
        private bool CanMerge(DragonBookItem value)
        {
            var mergeInfo = this.book.GetMergeInfo(value.prefab);
            // When merging 5 is preferred, only items that can merge 5 count as mergeable
            if (Game.PreferDragonMerge5)
            {
                return mergeInfo == DragonBookItem.MergeInfo.Merge5;
            }
            return mergeInfo != DragonBookItem.MergeInfo.None;
        }

        private string GetStripSpriteName(RarityID rarity)
        {
            return this.stripSpriteRarity[rarity];
        }

        private string GetBorderSpriteName(RarityID rarity)
        {
            return this.tabSpriteRarity[rarity];
        }

        /// <summary>
        /// Never returns Focused; only UpdateTabViews gives that state, to the active tab.
        /// </summary>
        private DragonBookTabView.State GetTabState(DragonBookTab breed)
        {
            if (!breed.isDiscovered)
            {
                return DragonBookTabView.State.Undiscovered;
            }

            return DragonBookTabView.State.Unfocused;
        }

        /// <summary>
        /// Tapping the active tab does nothing. Items, the strip and the seen flag are updated only
        /// when SwitchTab returns the tapped tab.
        /// </summary>
        private void OnSwitchTab(DragonBookTabView tab)
        {
            if (tab == this.view.GetActiveTab())
            {
                return;
            }

            var newActiveView = this.view.SwitchTab(tab);
            if (newActiveView == tab)
            {
                var items = this.book.GetItems(tab.id);
                var itemViews = this.view.RefreshItems(items.Count);

                var breed = this.book.GetBreed(newActiveView.id);
                this.view.SetStrip(GetStripSpriteName(breed.rarity));

                // The first visit to a breed marks it seen, hides its badge and saves at once, so
                // the badge is not restored from the save later.
                if (!breed.isSeen)
                {
                    this.book.SetSeen(breed.breedId);

                    newActiveView.SetNewBadge(false);

                    PersistDragonBook();
                }

                UpdateItemViews(items, itemViews);
            }
        }

        /// <summary>
        /// The view id is a guid into DrawnObject.GuidMap; a non-monster (AsMonster null) or an
        /// object failing Verify opens no popup.
        /// </summary>
        private void OnRename(DragonBookItemView obj)
        {
            var drawnObject = DrawnObject.GuidMap[obj.id].AsMonster;
            if (drawnObject == null || !drawnObject.Verify())
            {
                return;
            }
            PopupManager.Show(new SetDragonNamePopupDefinition(false, drawnObject, (string name) =>
            {
                // A null or empty name from the popup leaves the book item and the label
                // unchanged.
                if (!string.IsNullOrEmpty(name))
                {
                    var data = this.book.GetItem(obj.id);
                    data.name = name;
                    obj.SetName(name);
                }
            }), PopupAdditionMode.STACK);
        }

        /// <summary>
        /// The merge size comes from the merge info stored on the item by UpdateItemViews: Merge5
        /// gives 5, anything else gives 3. {N} and {PLURAL} in the localized texts are replaced
        /// before the confirm popup opens, and confirming runs MergeConfirmed with this same item.
        /// </summary>
        private void OnMerge(DragonBookItemView obj)
        {
            GGAnalyticsHelper.SendUIEvent("InGame", "Merge");
            var data = this.book.GetItem(obj.id);
            var numberToMerge = data.merge == DragonBookItem.MergeInfo.Merge5 ? 5 : 3;
            string numMergable = $"{numberToMerge}";
            string mergeBtnLbl = ScriptLocalization.Script.MergeN.Replace("{N}", numMergable);
            string mergeConfirmBody = ScriptLocalization.Script.Dialog_ConfirmMerge_Body.Replace("{N}", numMergable);
            mergeConfirmBody = mergeConfirmBody.Replace("{PLURAL}", MatchObjectDefinition.Definitions[data.prefab].NamePlural);
            string confirmBtnTxt = ScriptLocalization.Script.Button_Merge;

            PopupManager.Show(ModalGeneric2ButtonDefinition.Presets.Simple2Button(
                mergeBtnLbl,
                mergeConfirmBody,
                confirmBtnTxt,
                ScriptLocalization.Script.Button_Cancel,
                () => { MergeConfirmed(data); },
                null,
                null,
                true,
                true,
                MatchObjectDefinition.Definitions[data.prefab],
                false), PopupAdditionMode.STACK);
        }

        /// <summary>
        /// Removes the book modal from the popup queue, then gathers the tapped object plus other
        /// objects of the same definition that pass IsMergeableFromDragonBookUI. Each one is also
        /// added to the tapped object's MatchPartners, and the loop stops at the merge size.
        /// Example: Merge5 with only three eligible others reaches a count of 4, not 5, so an error
        /// is shown and nothing is merged.
        /// </summary>
        private void MergeConfirmed(DragonBookItem data)
        {
            PopupManager.RemoveFromQueue("ModalDragonBook_v2");

            var drawnObj = DrawnObject.GuidMap[data.guid];
            var margeAmount = data.merge == DragonBookItem.MergeInfo.Merge5 ? 5 : 3;
            var mergable = new List<DrawnObject>() { drawnObj };
            var def = MatchObjectDefinition.Definitions[data.prefab];
            foreach (DrawnObject obj in DrawnObject.DrawnObjectLists[def])
            {
                if (obj == drawnObj || !obj.IsMergeableFromDragonBookUI())
                {
                    continue;
                }
                mergable.Add(obj);
                if (drawnObj.MatchPartners == null)
                {
                    drawnObj.MatchPartners = new List<DrawnObject>();
                }
                drawnObj.MatchPartners.Add(obj);
                if (mergable.Count == margeAmount)
                {
                    break;
                }
            }
            if (mergable.Count != margeAmount)
            {
                GuiManager.ErrorMessage("List of dragons to match is not the right size: "+mergable.Count+" of expected "+margeAmount);
                return;
            }

            // Remove all merged objects from the book.
            foreach (DrawnObject dObj in mergable)
            {
                // The merged objects leave the book before the refresh below, so they no longer
                // appear in the list.
                this.book.RemoveObj(dObj);
            }

            // Update things if visible
            var isVisible = this.view.gameObject.activeSelf;

            if (isVisible)
            {
                var activeView = this.view.GetActiveTab();
                if (activeView != null)
                {
                    var items = this.book.GetItems(activeView.id);
                    var itemViews = this.view.RefreshItems(items.Count);

                    UpdateItemViews(items, itemViews);
                }
            }

            foreach (DrawnObject dObj in mergable)
            {
                // Only Monster instances are ejected from a home before the match starts.
                if (!(dObj is Monster))
                {
                    continue;
                }
                dObj.AsMonster.TryEjectFromHome();
            }

            // The match starts on the tapped object with the partners gathered above; the camera
            // moves only if it actually started.
            var endedUpStarting = drawnObj.TryActivateMatch();
            if (endedUpStarting)
            {
                DrawnObject followTarget = null;
                bool foundTargetInTheMerge = false;
                // Follows the first merged object that is not inside a home; non-monsters qualify,
                // since AsMonster?. yields null. If every one is inside a home, it follows the
                // home of the tapped object.
                foreach (DrawnObject dObj in mergable)
                {
                    if (dObj.AsMonster?.HomeCurrentlyInside == null)
                    {
                        followTarget = dObj;
                        foundTargetInTheMerge = true;
                        break;
                    }
                }

                if (!foundTargetInTheMerge)
                {
                    var monster = drawnObj.AsMonster;
                    if (monster != null)
                    {
                        followTarget = monster.HomeCurrentlyInside.m_drawnObject;
                    }
                }
                CameraManager.Instance.SetFollowTarget(followTarget, moveTowardsForever: false);
            }
        }

        /// <summary>
        /// Builds a popup titled with the monster's first name, or with the definition name for
        /// other objects. Monsters get level, chain name, dragon power and work capacity in NGUI
        /// colour markup, with {0} replaced by VisibleLevel; other objects show the short
        /// description. Nothing is shown if Verify fails.
        /// </summary>
        private void OnInfo(DragonBookItemView obj)
        {
            var item = DrawnObject.GuidMap[obj.id];
            var def = item.Definition;
            if (!item.Verify())
            {
                return;
            }
            string popupText = string.Empty;
            if (def.IsAMonsterDef)
            {
                popupText += $"[5959b5]{ScriptLocalization.Script.ObjectLevelLabel_WithNumber}[-] ({def.ChainName})\n".Replace("{0}", item.Definition.VisibleLevel.ToString());
                popupText += $"{ScriptLocalization.Script.DragonPower}: [008040]{def.AsMonsterDef.DragonPower}[-]\n";
                popupText += $"{ScriptLocalization.Script.CampActionsLabel}: [b02e36]{def.AsMonsterDef.WorkCapacity}[-]";
            }
            else
            {
                popupText = def.DescriptionShort_Base;
            }
            PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(!item.IsAMonster ? item.Definition.Name : item.AsMonster.FirstName, popupText, ScriptLocalization.Script.Button_Okay, true, def, false), PopupAdditionMode.STACK);
        }

        /// <summary>
        /// First-time seed: discoveredBreeds is the distinct ChainLocID of every object from
        /// GetAllObjs, and seenBreeds is every breed that DiscoveryChain reports as discovered. It
        /// is saved immediately and returned for BuildBook.
        /// </summary>
        private SaveData_DragonBook PersistDragonBookFirstTime()
        {
            // Make sure we are pulling them all from the full menu list:
            var fullMenuObjs = DragonBookBuilder.GetAllObjs();

            var fullDefIDList = fullMenuObjs.Select(obj => obj.Definition.ChainLocID).Distinct();

            var saveObj = new SaveData_DragonBook
            {
                seenBreeds = GameData.breeds.Where(b => DiscoveryChain.IsDiscoveredBreed(b.id)).Select(b => b.id).ToList(),
                discoveredBreeds = fullDefIDList.ToList()
            };
            GGSaveLoad.SaveDragonBook(saveObj);
            return saveObj;
        }

        private void PersistDragonBook()
        {
            // Writes the whole current model, not just the change that triggered the save.
            GGSaveLoad.SaveDragonBook(this.book.GetSaveObj());
        }

        private void OnObjBecomeAlive(DrawnObject obj)
        {
            // An object coming alive is handled like a new spawn.
            OnObjSpawn(obj);
        }

        private void OnMergeStart(DrawnObject obj)
        {
            // Removal is skipped for objects the book does not treat as valid.
            if (book.IsValidObj(obj))
            {
                // remove from book if we merge it up from the book
                book.RemoveObj(obj);
            }
        }

        /// <summary>
        /// Ignores objects of unknown breeds and objects AddObj rejects (returns null). When the
        /// addition turns the breed from undiscovered to discovered, its tab gets the New badge and
        /// Unfocused state, all tabs are redrawn and the book is saved. The local book variable
        /// shadows the field.
        /// </summary>
        private void OnObjSpawn(DrawnObject obj)
        {
            var breedId = DragonBook.GetBreedId(obj);
            var breed = this.book.GetBreed(breedId);
            if (breed == null)
            {
                return;
            }
            var prevDiscovered = breed.isDiscovered;

            // add to book if not already added before
            var book = this.book.AddObj(obj, true);
            if (book == null)
            {
                return;
            }

            var currDiscovered = breed.isDiscovered;
            // Only false to true passes: e.g. false to false, or true to true, returns here
            // without touching the view.
            if (prevDiscovered == currDiscovered || !currDiscovered)
            {
                // breed was already discovered or nothing new was discovered
                return;
            }

            // This new drawn object was added to the book.
            // If also updated the breed to show as discovered.
            var breedTab = this.view.GetTab(breed.breedId);
            breedTab.SetNewBadge(true);
            // update state and new badge
            breedTab.SetState(DragonBookTabView.State.Unfocused);
            // Update other tabs because one of them uses this breed as its next breed
            UpdateTabViews(this.view.GetTabs(), this.book.GetBreeds());

            PersistDragonBook();
        }

        private void OnObjDestroy(DrawnObject obj)
        {
            // Every destroyed object is passed to the book, whether or not it was in it.
            book.RemoveObj(obj);
        }
    }
}
