/*
 * Drives one row of the in-game shop list and defines the catalog entry behind it. SetInfo binds a
 * ShopMenu_ItemDefinition to the row, fills the labels and loads the item icon asynchronously.
 * UpdateInfo then works out the locked state, the cost and whether the button is enabled, and it
 * runs again after each unlock. A tap either activates a star unlock or starts a purchase: items
 * in other currencies are bought at once, while premium items go through a confirmation popup
 * whose confirm and cancel callbacks are CompletePurchase and ResetPurchaseInProgressFlag.
 * ShopMenu_ItemDefinition reads one shop catalog row and computes its cost from a base cost, a
 * category increment, a perma increment and a cap, and Init_LoadDefinitions groups the definitions
 * by tag.
 */
using UnityEngine;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Saving;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using System;
using System.Collections.Generic;

public class Component_NGUI_ShopMenu_Scroll_Item : MonoBehaviour
{
	public UIButton m_button;
	public Component_NGUI_DrawnObjectIcon m_drawnShopItemIcon;
	public Component_NGUI_DrawnObjectIcon m_drawnCurrencyIcon;
	public UIButtonScale m_buttonScaler;
	public UIButtonScale m_lockScaler;
	public UILabel m_itemName;
	public UILabel m_itemLevel;
	public UILabel m_itemDesc;
	public UILabel m_cost;
	public GameObject m_rays;
	public GameObject obj_tapToUnlock;
	public GameObject m_container_unlockedItems;
	public GameObject m_container_lockedItems;
	public UILabel m_unlockStarCount;
	public UILabel m_unlockText;
	/// <summary>
	/// Set by SetInfo and used here only to choose the analytics funnel name, egg shop or general
	/// shop.
	/// </summary>
	public ShopButtonID m_currentShopFilter;

	/// <summary>
	/// Used only for purchase-limited items: RefreshLimitUI writes the remaining count into it, or
	/// hides it once the item is sold out.
	/// </summary>
	public UILabel QuantityLeftLabel;
	public GameObject SoldOutContainer;

	/// <summary>
	/// Assigned at runtime by SetInfo and kept out of Unity serialization; every other method
	/// dereferences it, so SetInfo must run first.
	/// </summary>
	[NonSerialized]
	public ShopMenu_ItemDefinition m_itemDefinition;
	
	/// <summary>
	/// Icon instance for the item, null until the async prefab callback or UpdateLockedGraphics
	/// creates it.
	/// </summary>
	private DrawnObject m_itemDrawnObject;
	
	/// <summary>
	/// Cached result of GetCurrentCost, refreshed by UpdateInfo; CompletePurchase charges this
	/// value, so a purchase charges the cost the row last showed.
	/// </summary>
	public int CurrentCost;

	/// <summary>
	/// Set true by RefreshLimitUI once purchases reach the limit, and from then on Event_Pressed
	/// ignores taps.
	/// </summary>
	public bool IsSoldOut;

	/// <summary>
	/// Blocks a second tap from starting another purchase while one is pending, for example while
	/// the premium confirmation popup is open.
	/// </summary>
	private bool _purchaseInProgress;
	
	/// <summary>
	/// Handles a tap on the row. Locked, sold-out or busy rows ignore it, and a row whose star
	/// requirement is met but not yet activated is unlocked instead of bought.
	/// </summary>
	public void Event_Pressed()
	{
		if (m_itemDefinition.Locked || IsSoldOut || _purchaseInProgress)
		{
			return;
		}
		
		if (m_itemDefinition.ReadyToUnlock)
		{
			Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Unlock);
			Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_LevelComplete_1);
			
			// Recording the unlock first means UpdateInfo then sees Unlocked as true and
			// ReadyToUnlock as false, so the locked container and the tap-to-unlock prompt are
			// hidden.
			ShopSaveManager.NewUnlockActivated(m_itemDefinition.SaveID);
			UpdateInfo();
			
			Globals.CreateParticlesOverUI("ParticleRoot_ChestUnlock", m_itemName, m_button.gameObject);
			Currencies.UpdateShopPips();
		}
		else
		{
			// The click is logged before the affordability check, so failed attempts still show up
			// in the funnel.
			GGAnalyticsHelper.SendStoreFunnelEvent(m_currentShopFilter == ShopButtonID.EggShop ? "egg_shop" : "shop", "itemClicked", m_itemDefinition.ObjectDef, -1, Game.GameState == GameStateID.WorldMap ? "map" : "in_game");
			
			// Only a premium shortfall is caught here; for other currencies, UpdateInfo disables
			// the button when the player can't afford the item.
			if (!Currencies.CanAfford(m_itemDefinition.CurrencyType, CurrentCost) && m_itemDefinition.CurrencyType == CurrencyID.Premium)
			{
				Currencies.ShowNotEnoughPremiumCurrency();
				GGAnalyticsHelper.SendStoreFunnelEvent(m_currentShopFilter == ShopButtonID.EggShop ? "egg_shop" : "shop", "fail", m_itemDefinition.ObjectDef, -1, Game.GameState == GameStateID.WorldMap ? "map" : "in_game");
				return;
			}
			
			// Set before either path, so a repeated tap while the confirmation popup is open is
			// ignored.
			_purchaseInProgress = true;
			
			if (m_itemDefinition.CurrencyType != CurrencyID.Premium)
			{
				CompletePurchase();
			}
			else
			{
				TryConfirmPurchase();	
			}
		}
	}

	/// <summary>
	/// Puts the item name into the localized body text and shows the confirmation; confirming runs
	/// CompletePurchase, while cancelling only clears the in-progress flag.
	/// </summary>
	private void TryConfirmPurchase()
	{
		string purchaseTitle = ScriptLocalization.Script.Dialog_ConfirmPurchase_Header;
		string purchaseBody = ScriptLocalization.Script.Dialog_ConfirmPurchase_Body;
		
		purchaseBody = purchaseBody.Replace("{NAME}", m_itemDefinition.ObjectDef.Name);
		
		PopupManager.Show(ModalDialogDefinition.Presets.PurchaseConfirmation(purchaseTitle, purchaseBody, m_itemDefinition.CurrencyType, CurrentCost, true, m_itemDefinition.ObjectDef, true, CompletePurchase, ResetPurchaseInProgressFlag));
	}
	
	/// <summary>
	/// Carries out the purchase in order: spawn the bought object in a free cell, point the camera
	/// at it, charge the currency, record tracking and cost increments, refresh the shop list, then
	/// update the limit counter and the purchase history.
	/// </summary>
	private void CompletePurchase()
	{
		// Cleared first, so every exit below, including the early return, leaves the row pressable
		// again.
		ResetPurchaseInProgressFlag();
		
		// Repeats the check from Event_Pressed because this method also runs later as the popup's
		// confirm callback.
		if (!Currencies.CanAfford(m_itemDefinition.CurrencyType, CurrentCost) && m_itemDefinition.CurrencyType == CurrencyID.Premium)
		{
			Currencies.ShowNotEnoughPremiumCurrency();
			
			GGAnalyticsHelper.SendStoreFunnelEvent(m_currentShopFilter == ShopButtonID.EggShop ? "egg_shop" : "shop", "fail", m_itemDefinition.ObjectDef, -1, Game.GameState == GameStateID.WorldMap ? "map" : "in_game");
			return;
		}

		// Uses the height of the shop or egg menu background, whichever was opened last. Example:
		// a bar of 400 GUI pixels that converts to 600 screen pixels moves the spawn point up by
		// 300 screen pixels from the screen centre.
		int barHeightInGUIPixels = Component_NGUI_ShopMenu.s_mostRecentShopButton != ShopButtonID.EggShop ? Singleton<InLevel_UIEventHandler>.Instance.ShopMenu_BG.height : Singleton<InLevel_UIEventHandler>.Instance.EggMenu_BG.height;
		int barHeightInScreenPixels = (int)GuiManager.GuiPixelsToScreenPixels(barHeightInGUIPixels);
		int cameraOffsetY_screenPixels = barHeightInScreenPixels / 2;

		Vector3 screenSpaceOrigin = GuiManager.GetScreenCenterInScreenSpace();
		screenSpaceOrigin = new Vector3(screenSpaceOrigin.x, screenSpaceOrigin.y + cameraOffsetY_screenPixels, screenSpaceOrigin.z);
		// Converts the shifted screen point through the game camera to get the world position
		// where the bought object is placed.
		Vector3 worldSpaceOrigin = CameraManager.Camera.ScreenToWorldPoint(screenSpaceOrigin);
		
		DrawnObject obj = DrawnObject.CreateInFreeCell(m_itemDefinition.PrefabName, PrefabDB.GetPrefab("ParticleRoot_ShopBuyImpact"), true, true, true, worldSpaceOrigin);
		FloatingText.CreateInfoText("+" + obj.Definition.Name + "!", InfoTextColorID.Green, obj, TextAppearLocationID.Right);
		Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_BuyFromShop);

		CameraManager.Instance.SetFollowTarget(obj);
		// The camera follows the new object, with its centre offset by the full bar height.
		CameraManager.Instance.SetCameraCenterOffset(0,0,barHeightInScreenPixels, 0);
		
		// Charged only after the object has been created, using the cached CurrentCost rather than
		// a fresh GetCurrentCost.
		Currencies.Charge(m_itemDefinition.CurrencyType, CurrentCost, EnumEconSpendType.BUY_ITEM, m_itemDefinition.ObjectDef);

		Track.PurchasedStoreOrBuildItem(m_itemDefinition.PrefabName, CurrentCost, m_itemDefinition.CurrencyType);

		if (m_itemDefinition.HasPermaCostIncrement)
		{
			// Records the purchase against the item's perma-increment tag; GetCurrentCost later
			// adds PermaCostIncManager.GetIncrementValue for the same tag.
			PermaCostIncManager.ItemPurchasedWithIncrementTag(m_itemDefinition.PermaIncrementTag, m_itemDefinition.PermaCostIncrement);
		}

		// Refreshes every visible row, so rows whose cost depends on category objects or increment
		// tags can show the change.
		Component_NGUI_ShopMenu.RefreshCurrentlyShowingMenuItems();
		
		GGAnalyticsHelper.SendStoreFunnelEvent(m_currentShopFilter == ShopButtonID.EggShop ? "egg_shop" : "shop", "success", m_itemDefinition.ObjectDef, -1, Game.GameState == GameStateID.WorldMap ? "map" : "in_game");
		
		if (m_itemDefinition.HasLimit)
		{
			// Passing true increments this item's saved purchase count and saves it.
			RefreshLimitUI(true);
		}
		
		PurchaseHistoryManager.IncPurchaseCount(m_itemDefinition.ObjectDef.Name);
	}

	private void ResetPurchaseInProgressFlag()
	{
		_purchaseInProgress = false;
	}

	/// <summary>
	/// Finds or creates the saved purchase counter for this item's prefab, can increment it, and
	/// then shows either the remaining quantity or the sold-out state. Items with no limit (Limit
	/// of 0 or less) hide both.
	/// </summary>
	private void RefreshLimitUI(bool hasJustBeenPurchased = false)
	{
		if (m_itemDefinition.HasLimit)
		{
			SaveData_ShopLimitedItem limitedItem = null;
			
			// Linear search; if several entries share the prefab, the last match is the one used.
			foreach (SaveData_ShopLimitedItem limitedItemCandidate in ShopSaveManager.ShopLimitedItems)
			{
				if (limitedItemCandidate.m_prefabId == m_itemDefinition.ObjectDef.PrefabName)
				{
					limitedItem = limitedItemCandidate;
				}
			}

			// A missing counter is created at zero and saved right away, so later purchases update
			// a stored entry.
			if (limitedItem == null)
			{
				limitedItem = new SaveData_ShopLimitedItem();
				limitedItem.m_prefabId = m_itemDefinition.ObjectDef.PrefabName;
				limitedItem.m_totalPurchased = 0;
				ShopSaveManager.ShopLimitedItems.Add(limitedItem);

				GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
			}

			if (hasJustBeenPurchased)
			{
				limitedItem.m_totalPurchased++;
				GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
			}
			
			// Example: with Limit 3 and 2 purchased, the label shows 1 left; the third purchase
			// brings the count to 3 and the row becomes sold out.
			if (limitedItem.m_totalPurchased >= m_itemDefinition.Limit)
			{
				SoldOutContainer.SetActive(true);
				QuantityLeftLabel.gameObject.SetActive(false);
				IsSoldOut = true;
			}
			else
			{
				SoldOutContainer.SetActive(false);
				QuantityLeftLabel.text = string.Format(ScriptLocalization.Script.Smart_Timed_Shop_Quantity_Left, (m_itemDefinition.Limit - limitedItem.m_totalPurchased));
			}
		}
		else
		{
			QuantityLeftLabel.gameObject.SetActive(false);
			SoldOutContainer.SetActive(false);
		}
	}
	
	/// <summary>
	/// Binds a definition to the row, fills the labels and starts the icon load. The icon is
	/// created in the async prefab callback, which then applies the locked or unlocked look.
	/// </summary>
	public void SetInfo(ShopMenu_ItemDefinition def, ShopButtonID shopFilter)
	{
		m_itemDefinition = def;

		RefreshLimitUI();

		m_itemName.text = m_itemDefinition.ObjectDef.Name;
		m_itemName.color = m_itemDefinition.ObjectDef.Rarity.TextColor;
		m_itemName.effectColor = m_itemDefinition.ObjectDef.Rarity.TextShadowColor;
		
		m_itemLevel.text = m_itemDefinition.ObjectDef.HasVisibleLevel ? ScriptLocalization.Script.ObjectLevelLabel + " " + m_itemDefinition.ObjectDef.VisibleLevel : string.Empty;

		m_itemDesc.text = m_itemDefinition.ObjectDef.DescriptionShort_Base;
		
		m_drawnShopItemIcon.m_scale = m_itemDefinition.IconScaleFactor;
		
		// Shows progress toward the star requirement, for example 12/20.
		m_unlockStarCount.text = "" + LevelDataManager.TotalStarsEarned + "/" + def.StarsToUnlock;
		if (m_itemDefinition.ReadyToUnlock)
		{
			m_unlockText.text = ScriptLocalization.Script.TapToUnlock;
		}
		
		// The rays effect is shown only for unlocked items of Rare rarity or higher.
		m_rays.SetActive(m_itemDefinition.Unlocked && m_itemDefinition.ObjectDef.Rarity.Rareness >= RarityID.Rare);

		m_currentShopFilter = shopFilter;
		
		UpdateInfo();
		
		// The icon can only be built once the prefab has loaded; the null check covers the case
		// where the icon component is gone by then.
		PrefabDB.GetPrefabAsync<GameObject>(m_itemDefinition.ObjectDef.PrefabName, (GameObject prefab) =>
		{
			if (prefab != null && m_drawnShopItemIcon != null)
			{
				m_itemDrawnObject = DrawnObject.CreateIcon_ForNGUI(m_itemDefinition.ObjectDef.PrefabName, m_drawnShopItemIcon);
				
				DrawnObject.CreateIcon_ForNGUI(Currencies.CurrencyIconPrefabs[m_itemDefinition.CurrencyType], m_drawnCurrencyIcon, false);
			}
			
			// Runs even when the prefab failed to load, so the locked or unlocked visuals are
			// applied either way.
			UpdateLockedGraphics();
		});
	}
	
	/// <summary>
	/// Refreshes the locked containers and the cost, then enables the button only if the item is
	/// unlocked and affordable, or is ready to unlock. Premium items count as affordable here so a
	/// tap can reach the not-enough-currency prompt, but they stay disabled while
	/// Game.CanMakePurchase is false.
	/// </summary>
	public void UpdateInfo()
	{
		UpdateLockedState();
		UpdateCost();
		
		// The n0 format adds group separators and drops decimals, for example 12500 becomes 12,500
		// in an English culture.
		m_cost.text = string.Format("{0:n0}", CurrentCost);
		
		bool canAfford = Currencies.CanAfford(m_itemDefinition.CurrencyType, CurrentCost) || m_itemDefinition.CurrencyType == CurrencyID.Premium;
		bool waitingForIap = m_itemDefinition.CurrencyType == CurrencyID.Premium && !Game.CanMakePurchase();
		
		if ((canAfford && m_itemDefinition.Unlocked) || m_itemDefinition.ReadyToUnlock)
		{
			if (!waitingForIap)
			{
				// The button state and the cost colour change together, and only when the state
				// flips, so the colour always matches the enabled state.
				if (!m_button.isEnabled)
				{
					m_button.isEnabled = true;
					m_cost.color = Currencies.Color_CurrencyText;
				}
			}
			else
			{
				if (m_button.isEnabled)
				{
					m_button.isEnabled = false;
					m_cost.color = Currencies.Color_CurrencyTextUnaffordable;
				}
			}
		}
		else
		{
			if (m_button.isEnabled)
			{
				m_button.isEnabled = false;
				m_cost.color = Currencies.Color_CurrencyTextUnaffordable;
			}
		}
		
		// The lock scaler and the tap prompt are active only while the unlock can be activated.
		m_lockScaler.enabled = m_itemDefinition.ReadyToUnlock;
		obj_tapToUnlock.SetActive(m_itemDefinition.ReadyToUnlock);
	}

	/// <summary>
	/// Reads activeSelf before toggling, so the icon graphics are redone only when the locked
	/// container actually changes visibility.
	/// </summary>
	private void UpdateLockedState()
	{
		bool wasLocked = m_container_lockedItems.activeSelf;
		
		m_container_lockedItems.SetActive(!m_itemDefinition.Unlocked);
		m_container_unlockedItems.SetActive(m_itemDefinition.Unlocked);
		
		if (wasLocked != m_container_lockedItems.activeSelf)
		{
			UpdateLockedGraphics();
		}
	}
	
	/// <summary>
	/// While the row is locked, the icon gets the HSV black material and the press-scale effect is
	/// off. Once unlocked, the icon is destroyed and rebuilt with its normal materials and the
	/// scale effect is on.
	/// </summary>
	private void UpdateLockedGraphics()
	{
		if (m_container_lockedItems.activeSelf)
		{
			if (m_itemDrawnObject != null)
			{
				Globals.SetMaterialOnAll(m_itemDrawnObject.Root, Globals.HSV_BLACK_Material, MaterialTypeID.InstancedMaterial, MaterialTypeID.InstancedMaterial);
			}
			m_buttonScaler.enabled = false;
		}
		else
		{
			if (m_itemDrawnObject != null)
			{
				// Fix for bug where locked items would not properly be scaled UI Icons.
				m_itemDrawnObject.DestroyDrawnObject_UI_Icon();
			}
			
			// Rebuilding the icon, rather than restoring its materials, gives a fresh icon with
			// normal materials.
			m_itemDrawnObject = DrawnObject.CreateIcon_ForNGUI(m_itemDefinition.ObjectDef.PrefabName, m_drawnShopItemIcon);
			m_buttonScaler.enabled = true;
		}
	}
	
	private void UpdateCost()
	{
		CurrentCost = m_itemDefinition.GetCurrentCost();
	}
}

/// <summary>
/// One shop catalog entry built from a spreadsheet row. Its unlock properties read the total stars
/// and the saved unlock state each time, so their values change as the player progresses.
/// </summary>
public class ShopMenu_ItemDefinition
{
	private const string k_DataResourceFileName = "_Data_Catalog - Shop";
	
	/// <summary>
	/// Key for saved unlock state; Init_LoadDefinitions also uses it to drop duplicate rows.
	/// </summary>
	public string SaveID;
	
	private PrefabRef _prefabRef;

	public string PrefabName
	{
		get
		{
			return _prefabRef != null ? _prefabRef.Name : null;
		}
	}
	
	public CurrencyID CurrencyType;

	public int BaseCost;
	
	public int StarsToUnlock;

	/// <summary>
	/// -1 means no cap, and GetCurrentCost ignores any cap below BaseCost.
	/// </summary>
	public int CostCap = -1;
	
	public int CategoryCostIncrement;
	public int PermaCostIncrement;
	
	public CategoryID CostIncrementCategory;
	public string PermaIncrementTag;
	
	public float IconScaleFactor = 1;

	/// <summary>
	/// -1, or any value of 0 or less, means unlimited (see HasLimit).
	/// </summary>
	public int Limit = -1;
	
	public MatchObjectDefinition ObjectDef;
	/// <summary>
	/// When set, CanShowInShop hides the entry until this object has been discovered.
	/// </summary>
	public MatchObjectDefinition RequireDiscoveryOf; 

	public List<string> Tags;
	
	/// <summary>
	/// Items with no star requirement are always unlocked; all others also need the unlock to have
	/// been activated by a tap, not just the stars earned.
	/// </summary>
	public bool Unlocked
	{
		get
		{
			return StarsToUnlock <= 0 || ShopSaveManager.DidPlayerActivateUnlock(SaveID);
		}
	}

	/// <summary>
	/// Stars earned but unlock not yet activated. Example: StarsToUnlock 20, 25 stars earned and
	/// not activated gives true; after activation it gives false.
	/// </summary>
	public bool ReadyToUnlock
	{
		get
		{	
			if (StarsToUnlock <= 0)
			{
				return false;
			}
			return LevelDataManager.TotalStarsEarned >= StarsToUnlock && !ShopSaveManager.DidPlayerActivateUnlock(SaveID);
		}
	}
	
	/// <summary>
	/// Not enough stars and not activated. An item with enough stars that is not yet activated is
	/// neither Locked nor Unlocked; that is the ready-to-unlock state.
	/// </summary>
	public bool Locked
	{
		get
		{
			return LevelDataManager.TotalStarsEarned < StarsToUnlock && !ShopSaveManager.DidPlayerActivateUnlock(SaveID);
		}
	}

	/// <summary>
	/// Number of stars still missing, never below zero.
	/// </summary>
	public int UnlockIn
	{
		get { return Math.Max(0, StarsToUnlock - LevelDataManager.TotalStarsEarned); }
	}

	public bool HasCategoryCostIncrement
	{
		get { return CategoryCostIncrement > 0; }
	}
	
	public bool HasPermaCostIncrement
	{
		get { return PermaCostIncrement > 0; }
	}

	public bool HasLimit
	{
		get { return Limit > 0; }
	}
	
	public bool ShowInShopMenu_Eggs;
	public bool ShowInShopMenu_Chest;

	/// <summary>
	/// Cost is BaseCost, plus CategoryCostIncrement times the category points, plus the perma
	/// increment, then capped.
	/// </summary>
	public int GetCurrentCost()
	{
		int cost = BaseCost;

		if (HasCategoryCostIncrement && DrawnObject.CategoryObjects.ContainsKey(CostIncrementCategory))
		{
			List<DrawnObject> objectsInCategory = DrawnObject.CategoryObjects[CostIncrementCategory];
			int categoryPoints = 0;

			foreach (DrawnObject obj in objectsInCategory)
			{
				int levelMinusOne = obj.Definition.ItemLevel;
				if (levelMinusOne > 0)
				{
					levelMinusOne--;
				}
				// Each object in the category adds 3 to the power of (level minus 1), and levels 0
				// and 1 both count as 1. Example: objects at levels 1, 2 and 3 give 1+3+9 = 13
				// points; with an increment of 10 and a base of 100, the cost is 230.
				categoryPoints += (int)Math.Pow(3, levelMinusOne);
			}

			cost += categoryPoints*CategoryCostIncrement;
		}

		if (HasPermaCostIncrement)
		{
			cost += PermaCostIncManager.GetIncrementValue(PermaIncrementTag);
		}

		// If a buying cap has been set, clamp cost to the set value.
		if (CostCap >= BaseCost && cost > CostCap)
		{
			// Example: with base 100 and cap 500, a computed 730 returns 500; a cap below the
			// base, including -1, is never applied.
			cost = CostCap;
		}

		return cost;
	}

	public int order;
	
	/// <summary>
	/// Reads one catalog row. Columns read without a HasValue check are cast directly, and optional
	/// columns keep the field defaults when they are empty. A nonzero increment with no category or
	/// tag only reports an error and leaves the default.
	/// </summary>
	public ShopMenu_ItemDefinition(ExcelRow row)
	{
		SaveID = (string)row["Save ID"];
		string prefabName = (string)row["Prefab"];
		_prefabRef = new PrefabRef(prefabName);
		
		CurrencyType = row["Currency"].Enum<CurrencyID>();
		BaseCost = (int)row["Cost"];
		
		CategoryCostIncrement = (int)row["Cost Increment"];
		PermaCostIncrement = (int)row["Perma-Increment"];

		StarsToUnlock = (int)row["Stars to Unlock"];
		
		if (CategoryCostIncrement > 0)
		{
			if (row["Cost Increment Category"].HasValue)
			{
				CostIncrementCategory = row["Cost Increment Category"].Enum<CategoryID>();
			}
			else
			{
				GuiManager.ErrorMessage("Expected shop definition " + prefabName + " to have a Cost Increment Category because it has a Cost Increment.");
			}
		}

		if (PermaCostIncrement > 0)
		{
			if (row["Perma-Increment Tag"].HasValue)
			{
				PermaIncrementTag = (string)row["Perma-Increment Tag"];
			}
			else
			{
				GuiManager.ErrorMessage("Expected shop definition " + prefabName + " to have a Perma-Increment Tag because it has a Perma-Increment.");	
			}
		}

		if (row["Cost Cap"].HasValue)
		{
			CostCap = (int)row["Cost Cap"];
		}
		
		ObjectDef = MatchObjectDefinition.Definitions[prefabName];

		ShowInShopMenu_Eggs = (bool)row["Show in: Egg Button"];
		ShowInShopMenu_Chest = (bool)row["Show in: Chest Button"];
		
		Tags = new List<string>();
		// The Tag column may be absent; entries with no tags are never added to
		// MenuItemDefinitionsPerTag.
		if (row.HasColumn("Tag"))
		{
			string[] tags = row["Tag"].StringArray();
			if (tags != null)
			{
				Tags.AddRange(tags);
			}
		}

		// An unknown required-discovery prefab is reported and RequireDiscoveryOf stays null, so
		// CanShowInShop treats the entry as always visible.
		if (row["Required Discovery"].HasValue)
		{
			string prefabNameOfRequiredObject = (string)row["Required Discovery"];
			if (!MatchObjectDefinition.Definitions.ContainsKey(prefabNameOfRequiredObject))
			{
				GuiManager.ErrorMessage("Shop data has a bad entry in _Required Discovery_ of: " + prefabNameOfRequiredObject);
			}
			else
			{
				RequireDiscoveryOf = MatchObjectDefinition.Definitions[prefabNameOfRequiredObject];
			}
		}
		
		if (row["Icon Scale Factor"].HasValue)
		{
			IconScaleFactor = (float)row["Icon Scale Factor"];
		}

		if (row["Purchase Limit"].HasValue)
		{
			Limit = (int)row["Purchase Limit"];
		}

		order = (int)row["Order"];
	}
	
	/// <summary>
	/// Loads the catalog and groups the definitions by tag into
	/// Component_NGUI_ShopMenu.MenuItemDefinitionsPerTag. Rows with no Prefab are skipped, and for
	/// duplicate Save IDs only the first row is kept; an entry with several tags goes into each
	/// tag's list.
	/// </summary>
	public static void Init_LoadDefinitions()
	{
		ExcelTextDatabase db = new ExcelTextDatabase(new string[] { k_DataResourceFileName });

		List<string> existingSaveIDs = new List<string>();

		foreach (ExcelRow row in db.Rows)
		{
			if (!row["Prefab"].HasValue)
			{
				continue;
			}
			
			ShopMenu_ItemDefinition def = new ShopMenu_ItemDefinition(row);

			if (existingSaveIDs.Contains(def.SaveID))
			{
				continue;
			}
			
			foreach (string tag in def.Tags)
			{
				if (!Component_NGUI_ShopMenu.MenuItemDefinitionsPerTag.ContainsKey(tag))
				{
					Component_NGUI_ShopMenu.MenuItemDefinitionsPerTag.Add(tag, new List<ShopMenu_ItemDefinition>());
				}
				
				Component_NGUI_ShopMenu.MenuItemDefinitionsPerTag[tag].Add(def);
			}
			
			existingSaveIDs.Add(def.SaveID);
		}
	}

	/// <summary>
	/// Visible when no discovery is required, or when the required object is Discovered or
	/// JustDiscoveredAndUnlockable.
	/// </summary>
	internal bool CanShowInShop()
	{
		if (RequireDiscoveryOf == null)
		{
			return true;
		}

		return RequireDiscoveryOf.m_discoveryState == DiscoveryItemStateID.Discovered || RequireDiscoveryOf.m_discoveryState == DiscoveryItemStateID.JustDiscoveredAndUnlockable;
	}
}
