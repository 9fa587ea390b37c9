using UnityEngine;
using UnityEngine.Rendering;
using System.Collections.Generic;
using System;
using System.Linq;
using BrataRen.Framework.Services.AssetBundles;
using BrataRen.Framework.Services;
using UnityEngine.Purchasing;
using I2.Loc;
using BrataRen.MergeDragons.UI;
using BrataRen.MergeDragons;
using Script = I2.Loc.ScriptLocalization.Script;


public partial class DrawnObject : MonoBehaviour, IComparable
{
	#region Label and Progress Bar ***********************************************************************************
	
    public void SetLabel(string newLabel)
    {
	    if (newLabel == string.Empty)
	    {
		    if (ObjectLabel != null)
		    {
			    ObjectLabel.Destroy();
			    ObjectLabel = null;
		    }

		    return;
	    }
	    
	    if (ObjectLabel == null)
	    {
		    ObjectLabel = Component_ObjectLabel.Create(this, newLabel);
        }
	    else
	    {
		    ObjectLabel.SetLabel(newLabel);
	    }
    }

    public void ClearLabel()
    {
        SetLabel(string.Empty);
    }

    public Component_ProgressMeter AttachProgressBar(string barPrefabName, bool searchForLabelToUpdate = false, float verticalOffset = 0, GameObject overrideRelativePosition = null)
	{
		m_meter = GetComponent<Component_ProgressMeter>();
		if (m_meter != null)
		{
			GuiManager.ErrorMessage("Trying to attach a new progress meter in DrawnObject " + name + " but there already is one!");
			return m_meter;
		}
		m_meter = gameObject.AddComponent<Component_ProgressMeter>();

		GameObject root = (overrideRelativePosition != null) ? overrideRelativePosition : m_root;

		m_meter.Init(root, barPrefabName, m_originalHeightOffsetToTop + verticalOffset, searchForLabelToUpdate);
		return m_meter;
	}


	public Component_ProgressMeter GetProgressBar()
	{
		return m_meter;
	}


	public void DetachProgressBar()
	{
		if (m_meter == null)
		{	// note that this check is necessary because DetachProgressBar() is technically used for cleanup, i.e. everything calls it regardless of whether this component is null, by design
			return;
		}
		m_meter.DetachProgressBar();
	}
	#endregion Progress Bar

	
    #region Object Swap

    /// <summary>
    /// Swap this temporary object with its original object. Returns the original object if successful, null otherwise.
    /// </summary>
    /// <returns></returns>
    public DrawnObject SwapWithOriginal()
    {
        // return early if this is not a temporary object
        if (!IsTemporary)
            return null;

        // get the original object prefab name
        var prefab = OriginalDefinition?.PrefabName ?? PrefabName;
        if (string.IsNullOrEmpty(prefab))
        {
            Globals.RecordException("ObjectDefinitionMissing", "We have no idea what this object is");
            return null;
        }

        // return early if this object is dead
        if (Dead)
        {
            Globals.RecordException("InvalidSwap", $"We are trying to swap a dead object: {prefab}");
            return null;
        }

        // return early if this is an icon and there is no container provided, the TapVisualiser object for example
        if (IsIcon && _iconOptions.container == null)
        {
            Globals.RecordException("InvalidSwap", $"We don't support swapping TapVisualiser objects: {prefab}");
            return null;
        }

        // fetch the original object definition
        if (!MatchObjectDefinition.Definitions.TryGetValue(prefab, out MatchObjectDefinition newDefinition))
        {
            Globals.RecordException("ObjectDefinitionMissing", $"We are trying to swap temp without having the original definition: {prefab}");
            return null;
        }

        // if this is an icon
        if (IsIcon)
        {
			// destroy this object
			DestroyDrawnObject_UI_Icon();

			// create the icon with the new object definition
			return CreateIcon_ForNGUI(prefab, _iconOptions);
        }

        // if the new definition is the same size as the temporary object
        if (Definition.IsSameSize(newDefinition))
        {
            // destroy this object and create the new original object with the new definition
            var original = DestroyAndReplaceWith(newDefinition, false);

            // initialize the new original object from the existing save data object if it was previously loaded
            if (LoadedFromSave && isOriginalObjectInitialized)
            {   
                original.InitFromSaveData(GetSaveDataObject());
            }

            // return the new original object
            return original;
        }

        // we have different sizes, create a loot orb and push the existing temporary object into the orb
        DrawnObject orb = LootOrb.CreateFromInstance(this);

        // destroy this object after the orb is initialized
        DestroyDrawnObject(DeathReasonID.Replaced);

        // last but not least, return the loot orb
        return orb;
    }

    #endregion Object Swap


    #region Object Creation
    public static DrawnObject Create(string prefabName, GameObject particlesToAddPrefab = null, float particleZPush = -0.5f)
	{
		MatchObjectDefinition finalMatchDef = null;

		if (string.IsNullOrEmpty(prefabName))
		{
			GuiManager.ErrorMessage("Tried to create drawnObject with null prefab!");
			return null;
		}

		if (prefabName == Globals.k_LEVEL_EGG)
		{
			if (Board.Instance.LevelEggPrefabNames.Count > 0)
			{
				// let's pick one of these
				finalMatchDef = MatchObjectDefinition.Definitions[Globals.RandomElement(Board.Instance.LevelEggPrefabNames)];
			}
			else
			{
				finalMatchDef = CurrentLevel.Data.GetRandomEggRewardDef();
			}

			if (finalMatchDef == null)
				finalMatchDef = MatchObjectDefinition.Definitions[Globals.k_DEFAULT_EGG];	// use the default egg if null is specified (shouldn't happen, but just in case)

			// If in home area, get loot info to see if there is a proxy target
			if (Game.InAHomeArea || Game.InAnEventArea || Game.InAChallengeArea)
			{
				if (finalMatchDef.LEVEL_EGG_HomeProxy != string.Empty)
				{
					// if the dragon power of our team is below the threshold of the begin dropping proxy, drop the low tier loot and use the proxy
					if (TotalDragonPower < finalMatchDef.LEVEL_EGG_Proxy_MinDragonPower || Game.InAnEventArea || Game.InAChallengeArea)
					{
						// overriding loot info, players dp is below minimum
						var dropName = LootTable.LootTables["Loot_HomeEggProxyBelowMinDP"].DropPrefab();
						finalMatchDef = MatchObjectDefinition.Definitions[dropName];
					}
					else
					{	// else use higher tier loot chances and check dragon power
						// calculate the min dp to drop T2 proxy based on a multiple of the proxy's minimum DP value
						var minimumDPForT2Chest = (int)(Globals.k_minDragonPowerMultiplierToDropT2ProxyChest * finalMatchDef.LEVEL_EGG_Proxy_MinDragonPower);

                        if (finalMatchDef.LEVEL_EGG_HomeProxy_Tier2 != string.Empty && TotalDragonPower >= minimumDPForT2Chest && Globals.Chance(Globals.k_chanceOfTier2HomeEggProxyChest))
                        {
                            finalMatchDef = MatchObjectDefinition.Definitions[finalMatchDef.LEVEL_EGG_HomeProxy_Tier2];
                        }
                        else
                        {
                            finalMatchDef = MatchObjectDefinition.Definitions[finalMatchDef.LEVEL_EGG_HomeProxy];
                        }
					}
				}
            }
		}
		else if (MatchObjectDefinition.Definitions.ContainsKey(prefabName))
		{
			finalMatchDef = MatchObjectDefinition.Definitions[prefabName];
			// Ensure we're not in the event area and we don't allow meta drops based on dragon tags
			if (Game.InAnEventArea && finalMatchDef.HasCategory(CategoryID.NotInEvents))
			{
				// overriding loot info, we don't support event allowed meta drop tags
				var dropName = LootTable.LootTables["Loot_HomeEggProxyBelowMinDP"].DropPrefab();
				finalMatchDef = MatchObjectDefinition.Definitions[dropName];
			}
		}

		if (finalMatchDef == null)
			return null;

		// Is the final prefab available, or should we return a locked placeholder?
		if (!CanCreateObjectPrefab(finalMatchDef.PrefabName))
			return CreateTemporaryObject(prefabName, finalMatchDef.WidthInTiles, finalMatchDef.HeightInTiles, finalMatchDef);

		GameObject newObject = Globals.CreateFromPrefab(finalMatchDef.PrefabName);

		if (newObject == null)
		{
			return null;
		}

		DrawnObject drawnObject = newObject.GetComponentInChildren<DrawnObject>();
		drawnObject.SetDefinition(finalMatchDef);

		if (particlesToAddPrefab != null)
		{
			drawnObject.AttachParticles(particlesToAddPrefab, particleZPush);
		}

		return drawnObject;
	}

	private static DrawnObject CreateTemporaryObject(string prefabName, int width, int height, MatchObjectDefinition originalDef)
	{
		// which temporary size do we need?
		MatchObjectDefinition definition = GetTemporaryObjectDef(width, height);

		// try to validate the temporary object, hopefully 1x1 is defined
		if (definition == null)
		{
			return null;
		}

		GameObject newObject = Globals.CreateFromPrefab(definition.PrefabName);
		if (newObject == null)
		{
			return null;
		}

        DrawnObject drawnObject = newObject.GetComponentInChildren<DrawnObject>();

        // If the object lives in an asset bundle, load it and swap in the original once it is ready.
        IAssetBundleService assetBundleService = LorraVex.GetAssetBundleService();
        if (assetBundleService.IsAssetBundled(prefabName))
        {
            assetBundleService.LoadAssetBundleAsync(assetBundleService.GetBundleInfoForAsset(prefabName).name, null,
                (loadedBundles, error) => 
                {
                    if (drawnObject != null)
                    {
	                    drawnObject.SwapWithOriginal();
                    }
                });
        }

		// Initialize the new object as a placeholder for the ideal object
		drawnObject.SetAsTemporary(prefabName, definition, originalDef);

		return drawnObject;
	}


    private void SetAsTemporary(string prefabName, MatchObjectDefinition temporaryDef,
										MatchObjectDefinition originalDef)
    {
        Definition = temporaryDef;
        OriginalDefinition = originalDef;
        IsTemporary = true;
        PrefabName = originalDef?.PrefabName ?? prefabName;
    }

	private static MatchObjectDefinition GetTemporaryObjectDef(int width, int height)
	{
		string dimensions = GetDimensionSuffix(width, height);

		string name = string.Format("Temporary_Object_{0}", dimensions);

		MatchObjectDefinition def;
		MatchObjectDefinition.Definitions.TryGetValue(name, out def);
		return def;
	}

	private static string GetDimensionSuffix(int width, int height)
	{
		return string.Format("{0}x{1}", width, height);
	}

	public void AttachParticles(GameObject particlesPrefab, float particleZPush = -0.5f)
	{
		if (particlesPrefab == null)
		{
			return;
		}

		if (Root == null || !Root.activeSelf || transform == null)
		{
			return;
		}

		GameObject particlesInstance = Globals.CreateFromPrefabAt(particlesPrefab, new Vector3(transform.position.x, transform.position.y, GetProperZDepth() + particleZPush));
		particlesInstance.transform.parent = Root.transform;
	}

    public static SaveData_DrawnObject Create_SaveData(MatchObjectDefinition defToCreateFrom)
    {
        	DrawnObject newObject = Create(defToCreateFrom.PrefabName, null, -0.5f);
	DrawnObject comp=newObject;
	comp.MainInitialization();
        SaveLoad.ProcessRewardObjectForSave(newObject);

        SaveData_DrawnObject toReturn = newObject.GetSaveDataObject();
	 newObject.DestroyDrawnObject_Immediate();
 return toReturn;
    }
	#endregion
	#region Create from/for NGUI **************************************************************************
		  public static DrawnObject CreateIcon_ForNGUI(string prefabName, Component_NGUI_DrawnObjectIcon NGUI_Container, bool anchorToBottomOfBounds = false)
       {
        return CreateIcon_ForNGUI(prefabName, NGUI_Container, anchorToBottomOfBounds, false, RenderQueueModifierID.FRONT);
       }
       public static DrawnObject CreateIcon_ForNGUI(string prefabName, IconOptions options)
       {
        return CreateIcon_ForNGUI(prefabName, options.container, options.anchorToBottomOfBounds, options.removeParticleSystems, options.renderQueueModifier,options.changeSortingLayer, options.sortOrderRemapType);
       }

       public static DrawnObject CreateIcon_ForNGUI(string prefabName, Component_NGUI_DrawnObjectIcon NGUI_Container, bool anchorToBottomOfBounds, bool removeParticleSystems, RenderQueueModifierID renderQueueModifier = RenderQueueModifierID.FRONT, bool changeSortingLayer = true, SortOrderTransferTypeID sortOrderRemapType=SortOrderTransferTypeID.CollapseToZ)
	{
		var attachments = NGUI_Container.GetComponentsInChildren<DrawnObject>(true);
		DrawnObject existingAttachment = null;

		if (attachments != null && attachments.Length > 0)
		{
			existingAttachment = attachments[0];
			if (attachments.Length > 1)
			{
				GuiManager.ErrorMessage("There are multiple Drawn Objects under an NGUI_DrawnObjectIcon! Including this first one: " + existingAttachment);
			}
		}
		
		if (existingAttachment != null)
		{
			if (existingAttachment.Definition != null && existingAttachment.Definition.PrefabName == prefabName)
			{
				return existingAttachment;
			}

			existingAttachment.DestroyDrawnObject_UI_Icon();
		}
		
		DrawnObject drawnObject;
		if (MatchObjectDefinition.Definitions.ContainsKey(prefabName))
		{
			// create new object
			drawnObject = Create(prefabName);

			if (drawnObject == null)
			{
				return null;
			}
		}
		else
		{
			// UI asset associated with this object has not been loaded, create a placeholder
			drawnObject = CreateTemporaryObject(prefabName, 1, 1, null);
		}
		

		// Initialize it as an icon
		drawnObject.InitAsIcon(new IconOptions()
		{
			container = NGUI_Container,
			renderQueueModifier = renderQueueModifier,
			sortOrderRemapType = sortOrderRemapType,
			anchorToBottomOfBounds = anchorToBottomOfBounds,
			removeParticleSystems = removeParticleSystems,
			changeSortingLayer = changeSortingLayer
		});

		if (removeParticleSystems)
		{
			Globals.RemoveAllParticleSystemsFrom(drawnObject.Root);
		}

		// Remove all other sorting groups
		var sortingGroups = drawnObject.GetComponentsInChildren<SortingGroup>();
		foreach (var sortingGroup in sortingGroups)
			UnityEngine.Object.Destroy(sortingGroup);
	

		Globals.SetLayerOnAll(drawnObject.Root, NGUI_Container.gameObject.layer);
		
		if (changeSortingLayer)
		{
			Globals.SetSortingLayerOnAll(drawnObject.Root, "Default", sortOrderRemapType);
		}

		// we can't just use the same root, because it needs to be localscale 1,1,1 under this NGUI parent that isn't
		// scaled dynamically (vs. objects in world space that scale up and down based on camera zoom)
		GameObject specialSuperRootForIcon = Globals.CreateNewRoot();
		specialSuperRootForIcon.name = "SuperRootForAnchor";
		drawnObject.Icon_SuperRootForAnchor = specialSuperRootForIcon;
		Globals.SetVisibility(drawnObject.Root, VisibilityID.Invisible); // will get overriden to visible by proper NGUI panel visibility
		drawnObject.Root.transform.parent = specialSuperRootForIcon.transform;
		specialSuperRootForIcon.transform.parent = NGUI_Container.transform;
		drawnObject.SetRootPosition(0, 0);

		// Procs Local to World space calcs which are unimportant with an NGUI object!
		drawnObject.Root.transform.localScale = Vector3.one;

		NGUI_Container.AttachDrawnObject(drawnObject, anchorToBottomOfBounds, renderQueueModifier);

		// Auto setup for 2D icon images (we always need to use pull from root since otherwise the icon would
		// always and forever be stuck at its initial position, only changes to the root position allowed to
		// propagate (for offsets to still work while attached here)
		var tweenComponent = drawnObject.GetComponent<Component_BaseAnimTween>();
		if (tweenComponent != null)
		{
			drawnObject.gameObject.AddComponent<Component_LocalPositionFixer>();
			tweenComponent.m_pullOverallMovementScaleFactorFromRoot = true;
		}
		return drawnObject;
	}

	public static DrawnObject CreateIcon_ForInWorld(string prefabName)
	{
		// UI asset associated with this object has not been loaded, create a placeholder
		if (!MatchObjectDefinition.Definitions.ContainsKey(prefabName))
		{
			DrawnObject tempObject = CreateTemporaryObject(prefabName, 1, 1, null);
			tempObject.InitAsIcon();
			return tempObject;
		}

		// Create new object, don't need to keep track, just a temporary button look object for the UI.
		DrawnObject newObject = Create(prefabName);
		newObject.InitAsIcon();
		return newObject;
	}
	#endregion Create from/for NGUI
	#region Swoop Creation *********************************************************************************
	public static DrawnObject CreateAndSwoopAndSetCustomLootBundle(string prefabName, Vector2 creationPoint, string loot, GameObject particlesPrefab = null, bool shakeCameraVerticalImpact = false, float particleZPush = -0.5f)
	{
		DrawnObject newObject = Create(prefabName);
		newObject.CustomLootBundle.AddLoot(loot);
		newObject.SetRootPosition(creationPoint.x, creationPoint.y);
		ObjectAnim.PlayNewObjectAppear(newObject);
		CreateMatchParticlesFor(newObject);
		Globals.SwoopDropToFreeMetaCell(newObject);

		if (particlesPrefab != null)
		{
			GameObject particlesInstance = Globals.CreateFromPrefabAt(particlesPrefab, new Vector3(newObject.transform.position.x, newObject.transform.position.y, newObject.GetProperZDepth() + particleZPush));
			particlesInstance.transform.parent = newObject.Root.transform;
		}

		if (shakeCameraVerticalImpact == true)
		{
			Tween.ShakeCamera_VerticalImpact();
		}

		return newObject;
	}

	void SetDefinition(string prefabName)
	{
		if (!MatchObjectDefinition.Definitions.ContainsKey(prefabName))
		{
			GuiManager.ErrorMessage("Trying to create a DrawnObject from a prefab name that does not link to any MatchObjectDefinition: " + prefabName);
		}
		Definition = MatchObjectDefinition.Definitions[prefabName];
		OriginalDefinition = Definition;
	}


	void SetDefinition(MatchObjectDefinition def)
	{
		Definition = def;
		OriginalDefinition = Definition;
	}


	public static DrawnObject CreateAtPointAndSwoopToFreeCell(string prefabName, Vector2 creationPoint)
	{
		return CreateAtPointAndSwoopToFreeCell(prefabName, creationPoint, null, null);
	}

	public static DrawnObject CreateAtPointAndSwoopToFreeCell(string prefabName, Vector2 creationPoint, LootOrb lootOrb, GameObject particlesPrefab = null, bool shakeCameraVerticalImpact = false, float particleZPush = -0.5f)
	{
        if (string.IsNullOrEmpty(prefabName))
        {
			GuiManager.ErrorMessage("Trying to create a null prefab, most likely from requesting a prefab for an malformed ID.");
			return null;
		}

		DrawnObject newObject;

		if (MatchObjectDefinition.Definitions.TryGetValue(prefabName, out MatchObjectDefinition matchyDef))
		{
			// see if the board is too full to create a disappointingly large object
			if (Board.Instance.BoardTooFullFor(prefabName))
			{
				if (lootOrb)
				{
					lootOrb.AddTreasure(prefabName);
					return lootOrb.GetComponent<DrawnObject>();
				}
				else
				{
					newObject = LootOrb.Create(prefabName);
				}
			}
			else if (!matchyDef.RequiresCellPlacement && !CanCreateObjectPrefab(prefabName))
			{
				// Object doesn't rquire cell placement, and is not available right now. Have it spawn inside a loot orb instead.
				newObject = LootOrb.Create(prefabName);
			}
			else
			{
				// safe to create normally in the world
				newObject = Create(prefabName);
			}
		}
		else
		{
			// Def not found for this prefab, it should be inside an asset bundle. Create a loot orb with the item inside, and when the bundle loads
			// the item object in the orb will be replaced with the real thing.
			newObject = LootOrb.Create(prefabName);
		}


		newObject.SetRootPosition(creationPoint.x, creationPoint.y);
		ObjectAnim.PlayNewObjectAppear(newObject);
		CreateMatchParticlesFor(newObject);

		// BEINGS are allowed to jump from off the grid into an radius. They are immune to anti-jank-rules for the initial drop.
		if (newObject.IsABeing && !newObject.RequiresCellPlacement)
		{
			Globals.SwoopOffGridObjectToLocationInCellRadius(newObject, 2, creationPoint);
		}
		else
		{
			Globals.SwoopDropToFreeMetaCell(newObject);
		}

		if (particlesPrefab != null)
		{
			GameObject particlesInstance = Globals.CreateFromPrefabAt(particlesPrefab, new Vector3(newObject.transform.position.x, newObject.transform.position.y, newObject.GetProperZDepth() + particleZPush));
			particlesInstance.transform.parent = newObject.Root.transform;
		}

		if (shakeCameraVerticalImpact == true)
		{
			Tween.ShakeCamera_VerticalImpact();
		}

		return newObject;
	}

    /// <summary>
    /// Checks if the player is missing any resource assets associated with the specified object in the level (DO NOT USE THIS TO SEE IF WE HAVE SEEN/AFFORD THIS DRAGON, IT IS NOT)
    /// </summary>
    /// <param name="prefabName"></param>
    /// <returns></returns>
	public static bool ShouldSpawnIntoLootOrb(string prefabName)
    {
	    if (!MatchObjectDefinition.Definitions.TryGetValue(prefabName, out MatchObjectDefinition matchyDef))
	    {
		     return true;
		}
		
		if (!matchyDef.RequiresCellPlacement && !CanCreateObjectPrefab(prefabName))
		{
			return true;
		}
		
		return false;
    }
    
    public static bool CanCreateObjectPrefab(string prefabName)
	{
		if (string.IsNullOrEmpty(prefabName))
			return false; // can't do anything with no prefab name

		// we're using asset bundles and this is reporting for objects that are not inside asset bundles yet
		// we should really improve the interface of being able to query a single object instead of the current batch queries
		var assetBundleInfo = LorraVex.GetAssetBundleService().GetBundleInfoForAsset(prefabName);

		// if this object is not inside an asset bundle, return earlt
		if (assetBundleInfo == null)
			return true;

		// only return true for objects only if the bundle is ready to go
		return LorraVex.GetAssetBundleService().IsAssetBundleLoaded(assetBundleInfo.name);
	}

	public static DrawnObject CreateInFreeCell(string prefabName, GameObject particlesPrefab, bool shakeCameraVerticalImpact = false, bool allowLootOrb = true, bool specifySearchCenter = false, Vector3 searchCenterOverride = default(Vector3), float particleZPush = -0.5f, bool forceLootOrb = false)
	{
		MatchObjectDefinition def = MatchObjectDefinition.Definitions[prefabName];

		// Get wherever we are centered, find the closest adjacent open cell with no objects.
		DrawnObject newObject;

		Vector2 searchCenter = CameraManager.Instance.ScreenCenterWorldCoords;
		if (specifySearchCenter)
		{
			searchCenter = new Vector2(searchCenterOverride.x, searchCenterOverride.y);
		}

		MetaCell screenCenterMetaCell = Board.Instance.GetMetaCell_CenteredOn(searchCenter.x, searchCenter.y, def.WidthInTiles, def.HeightInTiles);
		var metaCell = Board.Instance.GetEmptyMetaCellNear(screenCenterMetaCell, true, -1, def.WidthInTiles, def.HeightInTiles);

		// if it's impossible to find a cell, or the board is too full in general for this object, use a loot orb
		if ((def.RequiresCellPlacement && metaCell == null) || (def.RequiresCellPlacement && Board.Instance.BoardTooFullFor(prefabName)) || forceLootOrb)
		{
			if (!allowLootOrb)
			{
				return null;
			}

			newObject = LootOrb.Create(prefabName);
			newObject.SetRootPosition(searchCenter.x, searchCenter.y);
			ObjectAnim.PlayNewObjectAppear(newObject);
			Globals.SwoopDropToFreeMetaCell(newObject);
			return newObject;
		}

		newObject = Create(prefabName);

		if (newObject.Definition.RequiresCellPlacement)
		{	// cell placement
			newObject.OccupyMetaCell(metaCell);
			newObject.SetRootPosition(metaCell.Center);

		}
		else
		{	// objects like resources that just float around freely
			Cell cell = Board.Instance.GetRandomLivingCell();
			newObject.SetRootPosition(cell.X, cell.Y);
		}

		ObjectAnim.PlayNewObjectAppear(newObject);
		if (particlesPrefab != null)
		{
			GameObject particlesInstance = Globals.CreateFromPrefabAt(particlesPrefab, new Vector3(newObject.transform.position.x, newObject.transform.position.y, newObject.GetProperZDepth() + particleZPush));
			particlesInstance.transform.parent = newObject.Root.transform;
		}

		if (shakeCameraVerticalImpact == true)
		{
			Tween.ShakeCamera_VerticalImpact();
		}

		if (newObject != null && MDUtils.IsGemLockedChest(newObject))
		{
			GGAnalyticsHelper.SendChestEvent("get", Game.Instance.CurrentLevel.ID, newObject.Definition, (long)newObject.GUID);
		}

		return newObject;
	}


	void CleanUpProjectiles()
	{
		if (m_projectileLauncher != null)
		{
			m_projectileLauncher.StopShooting();
		}
	}

	public void TrySell(bool disableConfirm = false, bool ignoreSellable = false)
	{
		if (!IsInASellableState(ignoreSellable))
		{	// don't try to sell dead objects
			return;
		}

		if (Definition.PreventSellIfLastInThisCategory != CategoryID.NONE)
		{
			if (CategoryObjects.ContainsKey(Definition.PreventSellIfLastInThisCategory))
			{
				List<DrawnObject> categoryObjects = CategoryObjects[Definition.PreventSellIfLastInThisCategory];

				if (categoryObjects != null)
				{
					if (categoryObjects.Count == 1)
					{
						string title = Script.DialogCannotSellLast_Title;
						title = title.Replace(Globals.k_PLACEHOLDER_REPLACE_FOR_ZERO, Definition.Name);
						PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(title, Script.DialogCannotSellLast_Body), PopupAdditionMode.STACK);
						return;
					}
				}
			}
		}
		
		if (Definition.ConfirmSell && !disableConfirm)
		{
			string title, message, buttonTitle;

			if (SellValue > 0)
			{
				buttonTitle = Script.Button_Sell;
				title = Script.Dialog_SellConfirm_Title;
				title = title.Replace(Globals.k_PLACEHOLDER_REPLACE_FOR_ZERO, Definition.Name);
				message = Script.Dialog_SellConfirm_Body;
				message = message.Replace(Globals.k_PLACEHOLDER_REPLACE_FOR_ZERO, Definition.Name);
				message = message.Replace("{AMOUNT}", SellValue.ToString());
			}
			else
			{
				buttonTitle = Script.Button_Trash;
				title = Script.Dialog_TrashConfirm_Title;
				title = title.Replace(Globals.k_PLACEHOLDER_REPLACE_FOR_ZERO, Definition.Name);
				message = Script.Dialog_TrashConfirm_Body;
				message = message.Replace(Globals.k_PLACEHOLDER_REPLACE_FOR_ZERO, Definition.Name);
			}

			PopupManager.Show(ModalGeneric2ButtonDefinition.Presets.Simple2Button(title, message, buttonTitle, Script.Button_Cancel, Event_TrySellConfirmed, null, null, true, true, Definition), PopupAdditionMode.STACK);
			return;
		}

		Event_TrySellConfirmed();
	}


	void Event_TrySellConfirmed()
	{
		if (!TrySetToSetToDying(DeathReasonID.Sold))
		{
			return;
		}

		int sellValue = SellValue;
		if (sellValue > 0)
		{
			Currencies.Credit(CurrencyID.Emblems, sellValue, EnumEconEarnType.SELL, this);

			if (HasCategory(CategoryID.EggChests) || HasCategory(CategoryID.NestVaults))
			{
				GGAnalyticsHelper.SendChestEvent("sell", Game.Instance.CurrentLevel.ID, Definition, (long)GUID);
			}

			Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_SellKaching, 1f);
		}
		else
		{
			Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_ItemTrashed, 1f);
			GGAnalyticsHelper.SendDestroyItemEvent(Game.Instance.CurrentLevel.ID, Definition, (long)GUID);

			if (HasCategory(CategoryID.EggChests) || HasCategory(CategoryID.NestVaults))
			{
				GGAnalyticsHelper.SendChestEvent("destroy", Game.Instance.CurrentLevel.ID, Definition, (long)GUID);
			}
		}

		DragonBookPip.TryUpdateDragonBookPIP(this);
		Globals.CreateFromPrefabAt("ParticleRoot_SellOrTrash", DrawnObjectPosition);
	}


	public DrawnObject DestroyAndReplaceWith(MatchObjectDefinition definitionOfObjectToCreate, bool wasConstructed = false)
	{
		if (definitionOfObjectToCreate.WidthInTiles > Definition.WidthInTiles || definitionOfObjectToCreate.HeightInTiles > Definition.HeightInTiles)
		{
			GuiManager.ErrorMessage("A drawn object (" + Definition.EnglishName + ") is trying to replace is trying to replace itself with one that has a larger grid footprint in at least one dimension (" + definitionOfObjectToCreate.EnglishName + ")");
			DestroyDrawnObject();
			return null;
		}


		// store position before it vanishes
		MetaCell metaCell = null;
		var position = Position2D;

		DrawnObject newObject = Create(definitionOfObjectToCreate.PrefabName);
		newObject.m_justBuilt = wasConstructed;

		// if the original was constructed, the replacement should also be treated as constructed

		if (newObject.Definition.RequiresCellPlacement)
		{
			// if we're replacing a constructed object, we've set the space we're placing in so respect that our meta cell is pending reservation as we're going to replace it.
			metaCell = m_targetMetaCell == null ? m_metaCell : m_targetMetaCell;

			// need to recenter if we are ignoring the current occupied meta cell and are declining to place ourselves where the constructed object set us up to go! otherwise MetaCell_RoundOut can return an offset MetaCell.
			if (!newObject.HasSameMetaCellSizeAs(this))
			{	
				Vector2 position2 = metaCell != null ? metaCell.Center : position;
				metaCell = Board.Instance.GetMetaCell_CenteredOn(position2.x, position2.y, newObject);
			}
		}
		// this is here to prevent the MERGE being completed from beating to death the object that was used to create this object
		DestroyDrawnObject(DeathReasonID.Replaced);

		if (metaCell != null)
		{	// need to place the new object exactly where we can fit it (it won't fit in the square the old one was in)
			newObject.SetRootPosition(metaCell.X, metaCell.Y);
			newObject.OccupyMetaCell(metaCell);
		}
		else
		{	// easy, just drop it right in place
			newObject.SetRootPosition(position.x, position.y);
		}

		ObjectAnim.PlayNewObjectAppear(newObject);
		CreateMatchParticlesFor(newObject);
		newObject.PlayMatchCreatedSound();
		return newObject;
	}

	public bool HasSameMetaCellSizeAs(DrawnObject obj2)
	{
		return Definition.WidthInTiles == obj2.Definition.WidthInTiles && Definition.HeightInTiles == obj2.Definition.HeightInTiles;
	}

	public void DestroyComponent()
	{
		didDestroyComponent = true;
		Destroy(this);
	}
	#endregion Swoop Creation

	#region Destroy/Clean Up DrawnObject ********************************************************************
	public void DestroyDrawnObject_UI_Icon()
	{
		if (DEBUG.PrintObjectDestruction)
		{
			Globals.LogUnityMessage("Destroying DrawnObject as Icon: " + Definition.PrefabName + " [GUID: " + GUID + "]");
		}

		Tween.StopTweensOn(this);
		// Unregister from the systems that we were registered in
		if (GuidMap.ContainsKey(GUID))
			GuidMap.Remove(GUID);

		// we were a button added NGUI directly, so we never setup the objects normal parenting
		if (Icon_SuperRootForAnchor != null)
		{
			Icon_SuperRootForAnchor.transform.parent = null;
		}

		m_destroyedProperly = true;
		if (Icon_SuperRootForAnchor != null)
		{
			Destroy(Icon_SuperRootForAnchor);
			Icon_SuperRootForAnchor.SetActive(false);
		}
	}

	public void DestroyDrawnObject_Immediate()
	{
		DestroyDrawnObject_Immediate(m_deathReason);
	}

	public void DestroyDrawnObject_Immediate(DeathReasonID deathReason)
	{
		m_destroyedImmediately = true;
		DestroyDrawnObject(deathReason);
	}

	public void DestroyDrawnObject()
	{
		DestroyDrawnObject(m_deathReason);
	}

	public virtual void DestroyDrawnObject(DeathReasonID deathReason)
	{
		if (!m_initialized && !m_destroyedImmediately)
		{
			m_destroyedImmediately = true;
		}

		m_deathReason = deathReason;

		if (DEBUG.PrintObjectDestruction)
		{
			Globals.LogUnityMessage("Destroying: " + Definition.PrefabName + " [GUID: " + GUID + "] (Reason: " + m_deathReason + ")");
		}

		if (!m_destroyedImmediately)
		{	// used for everything but meta objects being destroyed during a board shuffle (there is a tween exception to this)
			OnObjectDestroy?.Invoke(this);
		}


		ReduceDragonPower();

		SetMatchState(MatchStateID.Death);
		if (m_deathReason == DeathReasonID.SlaveMatched)
		{	// if you were a slave in a SUPER MATCH AND A REAL MERGER...
			ChainMatchInfo.PingFromDyingMatchSlaveInput(this);
		}

		if (Definition != null)
		{
			if (Definition.Event_DestroyedFunction != null && IsIcon == false)
			{
				Definition.Event_DestroyedFunction.Invoke(null, new object[] {this, m_deathReason});
			}
		}


		if (s_dropTargetMostRecentTarget == this)
		{
			HideDropTargetHighlightAndInfo();
		}

		// don't leave extra visuals on screen
		RemoveGreenArrow();
		CleanUpProjectiles();

		VacateMetaCell();
		ClearMatchPartners();
		RemoveHighlight();
		DetachProgressBar();
		RemoveFromCategoryLists();

		Tween.StopTweensOn(this);
		m_destroyedProperly = true;

		// Null root delete prevention - In case another system destroys the root of this object. Should
		// be destroyed by the root owner.
		if (!m_onDestroyCalled)
		{
			Destroy(m_root);
		}

		// Visibility may get buggy if we just hide the root, so just destory the whole thing.
		Root.SetActive(false);
	}

	void OnDestroy()
	{
		if (didDestroyComponent)
		{   // whew, no error. this component was destroyed for a good reason
			return;
		}

        // important that this line get put after the above line, otherwise if you got here by bypassing DestroyDrawnObject, components never got destroyed manually
		m_onDestroyCalled = true;
		if (Game.IsChangingScenes || Game.IsShuttingDown)
		{	// ok this is fine, likely everything is being destroyed and we don't need to try to remove from memberwise objects by type
			return;
		}

		// error checks to prevent/identify lack of destruction
		if (!m_destroyedProperly)
		{ 
			if (State == MatchStateID.Icon || State == MatchStateID.DrawOnly)
			{	// this one is cool, can happen for icons
				DestroyDrawnObject_UI_Icon();
				return;
			}

			Debug.LogError("DrawnObject has been destroyed, but somehow DestroyDrawnObject() was never called on it: " + Definition.PrefabName + " " + m_guidString);
		}
		else
		{	// in this case, we have not destroyed this WHILE it is still active
			if (DrawnObjectLists.ContainsKey(Definition))
			{
				List<DrawnObject> list = DrawnObjectLists[Definition];

				if (list.Contains(this))
				{	// ok so we managed to destroy it properly, but we are still in a list, did we not call destroy correctly
					GuiManager.ErrorMessage("PROBLEM: DrawnObject has been destroyed properly, but is still in its category lists. Did we somehow skip calling DestroyDrawnObject()? " + Definition.PrefabName + " " + m_guidString);
					RemoveFromCategoryLists();
				}
			}
		}
	}
	#endregion Destroy Drawn Object


}
