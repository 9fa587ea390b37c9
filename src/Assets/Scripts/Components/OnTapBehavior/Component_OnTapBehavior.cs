/*
 * Turns a tap on a board object into that object's reaction, driven by the tap-behavior definition
 * cached at Awake. Tap() rolls or resumes a loot count and hands it to one of two drop paths,
 * either spawning items one by one onto free cells or packing them into loot orbs. It then plays
 * audio and particles and invokes an optional custom handler, which is how the many CustomCall_
 * methods get reached. m_lootLeftToDrop and m_tapBehaviorSuccess carry state between taps, so a
 * tap that found no free space leaves the rest of its loot for the next tap. Once taps run out and
 * are not infinite, the component removes itself and can mark its owner as dying.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.BrataRen.Game.EggBank;
using BrataRen.MergeDragons.Goals;
using BrataRen.MergeDragons.KeySystem;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.Purchasing;
using Object = UnityEngine.Object;

public class Component_OnTapBehavior : MonoBehaviour
{
	/// <summary>
	/// The DrawnObject on the same GameObject; every method reads and mutates it.
	/// </summary>
	DrawnObject m_owner;
	/// <summary>
	/// Taken from the owner's definition once in Awake and not refreshed afterwards.
	/// </summary>
	OnTapBehaviorDefinition m_behavior;
	/// <summary>
	/// Items still owed by the current tap. It is kept across taps, so a drop cut short by a full
	/// board is finished by the next tap instead of rolling a new count.
	/// </summary>
	int m_lootLeftToDrop;
	/// <summary>
	/// How many items a single loot orb may carry. DropLoot_UseLootOrbs rolls this per orb and
	/// clamps the roll to what is still owed.
	/// </summary>
	RangeI m_lootOrbCapacity = new RangeI (1, 5);
	/// <summary>
	/// Starts true so the first tap rolls a fresh loot count. Only DropLoot_NotInOrbs sets it
	/// false, when an item cannot be placed.
	/// </summary>
	bool m_tapBehaviorSuccess = true;

	/// <summary>
	/// Requires a DrawnObject on this GameObject whose Definition is already set when Awake runs.
	/// </summary>
	void Awake ()
	{
		m_owner = GetComponent<DrawnObject>();
		m_behavior = m_owner.Definition.TapBehavior;
	}

	/// <summary>
	/// Order matters. The loot count is chosen first, then drops happen, then feedback plays, then
	/// the custom handler runs. Success bookkeeping reads the flag that the drops or the handler
	/// may have cleared, and the exhaustion check runs last whatever the outcome.
	/// </summary>
	public void Tap ()
	{
		// While in a score puzzle event area, taps on anything except the generator prefab do
		// nothing at all, including audio and tap counting.
		if(Game.InAnEventArea_Type2_ScorePuzzle && m_owner.Definition.PrefabName != "ScorePuzzle_Generator")
		{
			return;
		}
		
		// A new count is rolled only if the previous tap succeeded. After a failed tap the old
		// remainder is kept. For example, with 4 rolled and only 1 cell free, the next tap tries
		// the remaining 3 instead of re-rolling.
		if (m_behavior.CreateOnTap != null && m_tapBehaviorSuccess)
			m_lootLeftToDrop = m_behavior.CreationCount_Range.Random();
		// Reset before dropping so that only this tap's drops or custom handler can mark it
		// failed.
		m_tapBehaviorSuccess = true;

		if (m_behavior.CreateOnTap != null)
		{
			if (m_behavior.UseLootOrb)
				DropLoot_UseLootOrbs();
			else
				DropLoot_NotInOrbs();
		}

		// A per-object audio override takes precedence over the definition's clip, and only one of
		// the two plays.
		if (m_owner.OnTapAudioOverride != null)
			AudioManager.Instance.PlayAt(m_owner.OnTapAudioOverride, m_owner.transform.position, 1.0f);
		else if (m_behavior.AudioClip != null)
			AudioManager.Instance.PlayAt( m_behavior.AudioClip, m_owner.transform.position, 1.0f );
			
		if( m_behavior.OnTapParticles != null )
			Globals.CreateFromPrefabAt( m_behavior.OnTapParticles, m_owner.transform.position );
		
		// Invoked on this component with an empty argument list, so the target must take no
		// parameters, as every CustomCall_ method here does.
		if( m_behavior.Event_CustomTapFunction != null )
			m_behavior.Event_CustomTapFunction.Invoke( this, new object[0] );

		// Skipped when the drop failed for lack of space, so no action is registered, there is no
		// jitter and no analytics. RefundATap has already restored the tap count in that case.
		if ( m_tapBehaviorSuccess )
		{
			GameActionHandler.RegisterAction(GameActionTypeID.Activate, m_owner);
			if(m_owner.m_tapsLeft > 0)
            {
                ObjectAnim.PlayTapBehaviorJitter(m_owner);
            }
			if( m_owner.m_tapVisualizer )
				m_owner.m_tapVisualizer.TapAmountChanged();
			// Only non-common items send a use analytics event.
			if (m_owner.Definition.Rarity.Rareness != RarityID.Common)
			{
				GGAnalyticsHelper.SendUseEvent(Game.Instance.CurrentLevel.ID, m_owner.Definition, (long)m_owner.GUID, Game.InAHomeArea);
			}
		}
		// Runs even after a failed tap. Because the refund raised m_tapsLeft, that case returns
		// early.
		CheckForDoneWithAllTaps();
	}

	/// <summary>
	/// Spawns orbs until the owed count is used up, with each orb holding a rolled batch. For
	/// example, 7 owed with rolls of 5 then 4 gives two orbs of 5 and 2. Bonus loot goes only into
	/// the last orb created. If nothing was owed, orb stays null and every bonus is skipped.
	/// </summary>
	void DropLoot_UseLootOrbs ()
	{
		// A custom loot bundle replaces the rolled count with the bundle's own item count.
		SetDropCountToItemsLeftInCustomLootBundleIfAvailable();
		
		DrawnObject orb = null;
		while (m_lootLeftToDrop > 0)
		{
			int dropNum = m_lootOrbCapacity.Random();
			if (dropNum > m_lootLeftToDrop)
				dropNum = m_lootLeftToDrop;
			
			// The whole custom bundle goes into a single orb. Zeroing the count ends the loop
			// after this pass, because the subtraction below then pushes the count to zero or
			// below.
			if ( m_owner.CustomLootBundle != null && m_owner.CustomLootBundle.HasLoot )
			{
				orb = LootOrb.Create( m_owner.CustomLootBundle );
				m_lootLeftToDrop = 0;
			}
			else
			{
				orb = LootOrb.Create( m_behavior.CreateOnTap, dropNum );
			}

			// Each orb starts at the owner's root position and swoops to a free cell, with no
			// free-space check in this path, so it never marks the tap as failed.
			orb.SetRootPosition( m_owner.X, m_owner.Y, m_owner.Z );
			Globals.SwoopDropToFreeMetaCell( orb );

			m_lootLeftToDrop -= dropNum;
		}

		// Bonus loot is appended to the last orb's bundle. The error message fires if that orb was
		// built from a prefab without a custom bundle.
		if ( m_behavior.BonusLoot != null && orb != null )
		{
			if ( !orb.HasCustomLoot )
			{
				GuiManager.ErrorMessage( "Expected loot orb to have custom loot bundle, but it didn't." );
			}
			else
			{
				orb.CustomLootBundle.AddLoot( m_behavior.BonusLoot, m_behavior.BonusLootCount_Range.Random() );
			}
		}

		// The second bonus is also gated by a chance roll, which is evaluated only when the item
		// and orb exist.
		if ( m_behavior.BonusLoot_2 != null && orb != null && Globals.Chance( m_behavior.BonusLoot_2_Chance ) )
		{
			if ( !orb.HasCustomLoot )
			{
				GuiManager.ErrorMessage( "Expected loot orb to have custom loot bundle, but it didn't." );
			}
			else
			{
				orb.CustomLootBundle.AddLoot( m_behavior.BonusLoot_2, m_behavior.BonusLoot_2_CountRange.Random() );
			}
		}

		if ( m_behavior.BonusLootList != null && orb != null )
		{
			if ( !orb.HasCustomLoot )
			{
				GuiManager.ErrorMessage( "Expected loot orb to have custom loot bundle, but it didn't." );
			}
			else
			{
				orb.CustomLootBundle.AddLoot( m_behavior.BonusLootList );
			}
		}

		// Flashes once per call, even if no orb was created.
		Flasher.FlashWhite( m_owner );
	}

	/// <summary>
	/// Leaves m_lootLeftToDrop unchanged when there is no bundle or the bundle is empty.
	/// </summary>
	void SetDropCountToItemsLeftInCustomLootBundleIfAvailable ()
	{
		if ( m_owner.CustomLootBundle != null && m_owner.CustomLootBundle.HasLoot )
			m_lootLeftToDrop = m_owner.CustomLootBundle.Count;
	}

	/// <summary>
	/// Adds the shop impact particle only when a treasure chest or loot orb drops an egg, nest or
	/// dragon. Missing definitions or category lists simply skip it.
	/// </summary>
	void TryAttachDropParticlesTo( DrawnObject droppedItem )
	{
		if ( m_owner == null || m_owner.Definition == null || droppedItem == null || droppedItem.Definition == null )
			return;

		if ( m_owner.Definition.Categories == null || droppedItem.Definition.Categories == null )
			return;

		if ( !m_owner.Definition.HasCategory( CategoryID.TreasureChests ) && !m_owner.Definition.HasCategory( CategoryID.LootOrbs ) )
			return;

		if ( !droppedItem.Definition.HasCategory( CategoryID.Eggs ) &&
			 !droppedItem.Definition.HasCategory( CategoryID.Nests ) &&
			 !droppedItem.Definition.HasCategory( CategoryID.Dragons ) )
			return;

		droppedItem.AttachParticles( PrefabDB.GetPrefab( "ParticleRoot_ShopBuyImpact" ), 1.5f );
	}
	
	/// <summary>
	/// Drops items one at a time, checking for a free cell each time. The first item that cannot be
	/// placed aborts the tap, marks it failed, refunds it and leaves the remaining count for the
	/// next tap. Bonus drops and reward analytics only happen on a fully successful pass.
	/// </summary>
	void DropLoot_NotInOrbs()
	{
		SetDropCountToItemsLeftInCustomLootBundleIfAvailable();

		var dropNames = new List<string>();
		
		while ( m_lootLeftToDrop > 0 )
		{
			DrawnObject newObj;
			// Custom bundle loot drains first. The behavior's CreateOnTap item is used only while
			// the bundle is missing or empty.
			if( m_owner.CustomLootBundle != null && m_owner.CustomLootBundle.HasLoot )
			{
				newObj = m_owner.CustomLootBundle.TryDrop_CheckFreeCells();
			}
			else
			{
				newObj = m_behavior.CreateOnTap.TryDrop_CheckFreeCells( m_owner );
			}

			// A null result means no free cell was available.
			if ( newObj == null )
			{
				m_tapBehaviorSuccess = false;
				m_owner.Deselect();
				// The break leaves m_lootLeftToDrop at the unplaced amount. Since the success flag
				// is now false, Tap will not re-roll it next time.
				RefundATap();
				break;
			}

			TryAttachDropParticlesTo( newObj );
			
			Flasher.FlashWhite( m_owner );	

			PositionTapSpawn( newObj );

			dropNames.Add( newObj.Definition.PrefabName );
			
			m_lootLeftToDrop--;
		}

		// Bonus items are spawned with CreateAtPointAndSwoopToFreeCell and no free-cell check, so
		// they are placed even on a crowded board.
		if ( m_tapBehaviorSuccess && m_behavior.BonusLoot != null )
		{
			int dropNum = m_behavior.BonusLootCount_Range.Random();
			for( int i = 0; i < dropNum; ++i )
			{
				var newObj = DrawnObject.CreateAtPointAndSwoopToFreeCell( m_behavior.BonusLoot.DropPrefab(), m_owner.Position2D );
				dropNames.Add( newObj.Definition.PrefabName );
				
				TryAttachDropParticlesTo( newObj );
			}
		}
		
		if ( m_tapBehaviorSuccess && m_behavior.BonusLoot_2 != null && Globals.Chance( m_behavior.BonusLoot_2_Chance ) )
		{
			int dropNum = m_behavior.BonusLoot_2_CountRange.Random();
			for( int i = 0; i < dropNum; ++i )
			{
				var newObj = DrawnObject.CreateAtPointAndSwoopToFreeCell( m_behavior.BonusLoot_2.DropPrefab(), m_owner.Position2D );
				dropNames.Add( newObj.Definition.PrefabName );
				
				TryAttachDropParticlesTo( newObj );
			}
		}
		
		// Each list entry spawns Count copies of its item ID.
		if ( m_tapBehaviorSuccess && m_behavior.BonusLootList != null )
		{
			foreach ( ItemAmountPair itemAmountPair in m_behavior.BonusLootList.Items )
			{
				for ( int i = 0; i < itemAmountPair.Count; i++ )
				{
					var newObj = DrawnObject.CreateAtPointAndSwoopToFreeCell( itemAmountPair.ItemID, m_owner.Position2D );
					dropNames.Add( newObj.Definition.PrefabName );
					
					TryAttachDropParticlesTo( newObj );
				}
			}
		}

		// Reports a reward claim only for level-reward bundles, and only when at least one item
		// dropped, using the dropped prefab names joined with commas.
		if ( m_owner.CustomLootBundle != null && m_owner.CustomLootBundle.IsLevelReward && dropNames.Count > 0 )
		{
			GGAnalyticsHelper.SendRewardClaimEvent( String.Join( ",", dropNames.ToArray() ), "claimed" );		
		}
	}

	/// <summary>
	/// Items flagged to spawn at the spawner's root start from the owner's root X/Y. Other items
	/// start from its drawn position. Either way they then swoop to a free meta cell.
	/// </summary>
	void PositionTapSpawn( DrawnObject objSpawnedFromTap )
	{
		if ( objSpawnedFromTap.Definition.SpawnAtSpawnersRoot )
		{
			objSpawnedFromTap.SetRootPosition( m_owner.X, m_owner.Y, m_owner.Z );
		}
		else
		{
			objSpawnedFromTap.SetRootPosition( m_owner.DrawnX, m_owner.DrawnY, m_owner.Z );
		}

		Globals.SwoopDropToFreeMetaCell( objSpawnedFromTap );
	}

	/// <summary>
	/// Objects with infinite taps get no refund and no "not enough space" message. Otherwise one
	/// tap is given back and its visuals are refreshed.
	/// </summary>
	void RefundATap ()
	{
		if ( !m_owner.Definition.InfiniteTaps )
		{
			FloatingText.CreateInfoText( ScriptLocalization.Script.Info_NotEnoughSpace, InfoTextColorID.Red, m_owner );
			TomeTip.ShowGameTip( GameTipTypeID.Tip_LandFull );

			m_owner.m_tapsLeft++;
			if ( m_owner.m_tapVisualizer != null )
				m_owner.m_tapVisualizer.TapAmountChanged();
			m_owner.RefreshShrinkScaleFromTapOrHarvest();
		}
	}

	/// <summary>
	/// Returns while taps remain or taps are infinite. Otherwise the component removes itself, so
	/// the object no longer reacts to taps here, and DieOnTap also starts the owner's death.
	/// </summary>
	void CheckForDoneWithAllTaps()
	{	
		if ( m_owner.m_tapsLeft > 0 )
			return;
		
		if( m_owner.Definition.InfiniteTaps )
			return;

		if ( m_behavior.DieOnTap )
		{
			m_owner.TrySetToSetToDying( DeathReasonID.Tapped );
		}

		Object.Destroy( this );
	}

	public void CustomCall_NeighborHealerActivate ()
	{
		CustomCalls.NeighborHealerActivate_Tapped( m_owner );
	}

	public void CustomCall_MonsterHomeTapped ()
	{
		if ( m_owner.Home == null )
			return;

		m_owner.Home.Tapped();
	}
	
	public void CustomCall_OnTapKalaShip ()
	{
		Game.Instance.DailyQuestManager.OnTap();
	}

	/// <summary>
	/// When the emblem store is full the tap is replenished and nothing flies. Otherwise the emblem
	/// component handles the hit and the floating text shows the strength truncated to an int.
	/// </summary>
	public void CustomCall_EmblemTapped()
	{
		if ( Currencies.IsFull(CurrencyID.Emblems))
		{
			FloatingText.CreateInfoText( ScriptLocalization.Script.Storage_CoinsFull, InfoTextColorID.Red, m_owner );

			// The spend banner is shown only in a home area. The stone handler below shows its
			// banner in every area.
			if ( Game.InAHomeArea )
				InLevel_UIEventHandler.Instance.Obj_EggButtonSpendBannerTransitioner.Show();

			TomeTip.ShowGameTip( GameTipTypeID.Tip_CoinsFull );
			m_owner.TryReplenishTap();
			return;
		}

		m_owner.GetComponent<Component_MagicEmblem>().Event_EmblemHitUI();
		m_owner.Deselect();
		
		m_owner.TryFlyToUIAtScreenLocation( InLevel_UIEventHandler.Instance.Bar_Coins.m_iconSprite.gameObject );
		Flasher.FlashWhite( m_owner );

		FloatingText.CreateCurrencyFloatingText( string.Concat( "+$", (int) m_owner.Strength ),
			CurrencyID.Emblems, m_owner.transform.position, m_owner.Definition.ItemLevel );
	}
	
	/// <summary>
	/// Unlike CustomCall_EmblemTapped, this credits exactly one emblem directly through Currencies.
	/// </summary>
	void AwardSingleCoin()
	{
		if ( Currencies.IsFull(CurrencyID.Emblems))
		{
			FloatingText.CreateInfoText( ScriptLocalization.Script.Storage_CoinsFull, InfoTextColorID.Red, m_owner );
			
			if ( Game.InAHomeArea )
				InLevel_UIEventHandler.Instance.Obj_EggButtonSpendBannerTransitioner.Show();

			TomeTip.ShowGameTip( GameTipTypeID.Tip_CoinsFull );
			m_owner.TryReplenishTap();
			return;
		}

		Currencies.Credit(CurrencyID.Emblems, 1, EnumEconEarnType.COLLECT);
		m_owner.Deselect();
		
		m_owner.TryFlyToUIAtScreenLocation( InLevel_UIEventHandler.Instance.Bar_Coins.m_iconSprite.gameObject );
		Flasher.FlashWhite( m_owner );

		FloatingText.CreateCurrencyFloatingText( string.Concat( "+$", 1 ),
			CurrencyID.Emblems, m_owner.transform.position, m_owner.Definition.ItemLevel );
	}

	/// <summary>
	/// In a home area this awards a single emblem. Elsewhere it feeds the current event's progress,
	/// and with no event save data nothing happens.
	/// </summary>
	public void CustomCall_EventCurrencyTapped()
	{
		if (Game.InAHomeArea)
		{
			AwardSingleCoin();
			return;
		}
		var currentEventSaveData = GGEventManager.GetEventSaveDataForCurrentEvent();
		if ( currentEventSaveData == null )
			return;

		// Progress is captured before crediting so the bar can animate from the old value to the
		// new one. For example, progress 40 plus strength 10 animates from the normalized value of
		// 40 to that of 50.
		var startingProgress = currentEventSaveData.m_eventProgress;
		GGEventManager.RecieveEventCurrency( (int)m_owner.Strength, default( Vector2 ) );
		m_owner.Deselect();
		Flasher.FlashWhite( m_owner );

		FloatingText.CreateCurrencyFloatingText( string.Concat( "+",(int) m_owner.Strength ),
			CurrencyID.Emblems, m_owner.transform.position, m_owner.Definition.ItemLevel );

		// Without an event bar the currency is still credited, but the object neither flies nor is
		// set to die here.
		if ( Component_NGUI_EventBar.Exists )
		{
			m_owner.TryFlyToUIAtScreenLocation( Component_NGUI_EventBar.Instance.gameObject, () =>
			{
				// Rechecked inside the callback because the owner or the bar may be gone by the
				// time the flight ends.
				if ( m_owner != null )
				{
					m_owner.TrySetToSetToDying( DeathReasonID.ReachedTarget, true );
				}

				if ( Component_NGUI_EventBar.Exists )
				{
					var currentEvent = GGEventManager.GetCurrentEvent();
					if ( currentEvent != null )
					{
						var startingNormalizedProgress = currentEvent.GetEventProgress(startingProgress);
						var finalNormalizedProgress = currentEvent.GetEventProgress(startingProgress + (int) m_owner.Strength);
						Component_NGUI_EventBar.Instance.AnimateIncrease( startingNormalizedProgress, finalNormalizedProgress, currentEvent.GetRewardTiers() );
					}
				}
				
			} );
		}
	}

	/// <summary>
	/// TryClaimChest returns null when nothing can be claimed, and then nothing spawns. Otherwise
	/// the chest item spawns, plus egg bank items when that feature is active.
	/// </summary>
	public void CustomCall_OnDailyChestPlinthTapped()
	{
		var loot = GGDailyChestsManager.TryClaimChest();
		var dropNames = new List<string>();
		if ( loot != null )
		{
			dropNames.Add( loot );
			if ( GGEggBankManager.IsFeatureActive() )
			{
				dropNames.AddRange( GGEggBankItemDropManager.TrySpawnEggBankItems( GGEggBankItemDropEvent.DailyChest ) );
			}
		}

		foreach ( var s in dropNames )
		{
			// Only the claimed chest item gets the impact particles, the green text, the camera
			// follow and the gacha sound. Egg bank items get their own sound and a tip.
			var isMaster = s == loot;
			var newObj =  DrawnObject.CreateAtPointAndSwoopToFreeCell( s, m_owner.DrawnCenter, null,
				isMaster ? PrefabDB.GetPrefab( "ParticleRoot_ShopBuyImpact" ): null, isMaster, -0.5f);

			if ( isMaster )
			{
				FloatingText.CreateInfoText( "+" + newObj.Definition.Name + "!", InfoTextColorID.Green, newObj,
					true, true, true, true, TextAppearLocationID.Above );
				
				AudioManager.Instance.Play( AudioManager.Instance.SFX_Moon_GachaHit );
				CameraManager.Instance.SetFollowTarget( newObj );

			}
			else
			{
				AudioManager.Instance.Play( AudioManager.Instance.JeweledEggAppears );
				TomeTip.ShowGameTip(GameTipTypeID.Tip_EggBank);
			}
		}
	}
	
	/// <summary>
	/// Mirrors the emblem handler for stone. A full store replenishes the tap and shows the
	/// build-button spend banner.
	/// </summary>
	public void CustomCall_StoneTapped()
	{
		if ( Currencies.IsFull(CurrencyID.Stone))
		{
			FloatingText.CreateInfoText( ScriptLocalization.Script.Storage_StoneFull, InfoTextColorID.Red, m_owner );
			InLevel_UIEventHandler.Instance.Obj_BuildButtonSpendBannerTransitioner.Show();
			TomeTip.ShowGameTip( GameTipTypeID.Tip_StoneFull );
			m_owner.TryReplenishTap();
			return;
		}
		
		m_owner.GetComponent<Component_Stone>().Event_StoneHitUI();
		m_owner.Deselect();
		
		m_owner.TryFlyToUIAtScreenLocation( InLevel_UIEventHandler.Instance.Bar_Stone.m_iconSprite.gameObject );
		Flasher.FlashWhite( m_owner );

		FloatingText.CreateCurrencyFloatingText( string.Concat( "+", (int)m_owner.Strength ),
			CurrencyID.Stone, m_owner.transform.position, m_owner.Definition.ItemLevel );
		
		TomeTip.ShowGameTip( GameTipTypeID.Tip_StoneCollected );

	}

	/// <summary>
	/// Runs when the jeweled egg's flight ends. It reads the m_actionSuccess result recorded by
	/// CustomCall_JeweledEggTapped before the flight began.
	/// </summary>
	void OnJeweledEggReachedUI()
	{
		GGEggBankManager.ConfirmUpdate();
		var eggBankGo = InLevel_UIEventHandler.Instance.Egg_Bank;
		if ( m_actionSuccess )
		{
			m_owner.TrySetToSetToDying( DeathReasonID.ReachedTarget, true );
			if ( GGEggBankManager.IsFull() )
			{
				InLevel_UIEventHandler.Instance.ShowEggBank();
				AudioManager.Instance.Play( AudioManager.Instance.JeweledEggCollectedFinal );
			}
			else
			{
				AudioManager.Instance.Play( AudioManager.Instance.JeweledEggCollected );
			}
			Globals.CreateParticlesOverUI( "JeweledEggHudHitFX", eggBankGo.GetComponent<UIWidget>(),
				 eggBankGo);

			Tween.ShakeCamera_VerticalImpact();
		}
		else
		{
			var eggBankButton = eggBankGo.GetComponent<Component_NGUI_EggBankButton>();
			eggBankButton.ShowFullStatus();
			m_owner.TryFlyToUIAtScreenLocation( eggBankButton.BounceOffMarker );
			AudioManager.Instance.Play( AudioManager.Instance.JeweledEggBounce );
			Globals.CreateParticlesOverUI( "EggBankHudBounceFX", eggBankGo.GetComponent<UIWidget>(),
				eggBankGo);
		}
	}

	/// <summary>
	/// The AddEgg result from the most recent jeweled egg tap, kept for the flight callback.
	/// </summary>
	bool m_actionSuccess;

	/// <summary>
	/// The result of adding the egg decides the reward up front. On success one of two coin prefabs
	/// spawns, chosen by a coin flip. On failure the item's sell value is credited in emblems.
	/// </summary>
	public void CustomCall_JeweledEggTapped()
	{
		m_actionSuccess = GGEggBankManager.AddEgg(false);

		m_owner.Deselect();
		m_owner.TryFlyToUIAtScreenLocation( InLevel_UIEventHandler.Instance.Egg_Bank.gameObject, OnJeweledEggReachedUI );
		Flasher.FlashWhite( m_owner );

		GGAnalyticsHelper.SendEggBankEvent( "collect", Game.Instance.CurrentLevel.ID, m_owner.Definition, (long)m_owner.GUID );

		if ( m_actionSuccess )
		{
			var lootName = Globals.CoinFlip() ? "Magic_Coin_5_Root" : "Magic_Coin_4_Root";
			DrawnObject.CreateAtPointAndSwoopToFreeCell( lootName, m_owner.DrawnCenter, null,
				PrefabDB.GetPrefab( "ParticleRoot_ShopBuyImpact" ), false, -0.5f );
		}
		else
		{
			Currencies.Credit(CurrencyID.Emblems, m_owner.Definition.GetSellValue(Game.InAnEventArea));
		}

	}
	
	/// <summary>
	/// Starts a cinematic at the camera and schedules its end after 1.5 s, with fireworks after 1
	/// s.
	/// </summary>
	public void CustomCall_MysteryEggTapped()
	{
		Tween.ShakeCamera_VerticalImpact();
		AudioManager.Instance.Play(AudioManager.Instance.SFX_LevelComplete_5);
		CameraManager.Instance.CenterAt(m_owner.DrawnX, m_owner.DrawnY);
		
		InLevel_UIEventHandler.Instance.GGCinematicController.TryStartCinematic(Camera.main.transform.position);
		InLevel_UIEventHandler.Instance.GGCinematicController.EndCinematic( 1.5f);

		Globals.Instance.WaitThenDo( 1.0f, ()=> Globals.Instance.PlayFireworks(2));
		Tween.ShakeCamera_VerticalImpact();
	}

	public void CustomCall_ShakeCamera()
	{
		Tween.ShakeCamera();
	}

	public void CustomCall_PremiumTapped()
	{
		m_owner.GetComponent<Component_PremiumCurrency>().Event_PremiumCurrencyHitUI();
		m_owner.Deselect();
		
		m_owner.TryFlyToUIAtScreenLocation( InLevel_UIEventHandler.Instance.Bar_Premium.m_iconSprite.gameObject );
		Flasher.FlashWhite( m_owner );

		FloatingText.CreateCurrencyFloatingText(
			string.Concat( "+",(int) m_owner.Strength, "!" ), CurrencyID.Premium, m_owner.transform.position,
			m_owner.Definition.ItemLevel );
	}

	/// <summary>
	/// The floating text uses the raw Strength value, while the amount passed in is truncated to an
	/// int.
	/// </summary>
	public void CustomCall_PointsTapped()
	{
		m_owner.GetComponent<Component_PointsObject>().Event_PointsHitUI();
		m_owner.Deselect();
		
		m_owner.TryFlyToUIAtScreenLocation( InLevel_UIEventHandler.Instance.ScorePointsFlyTarget.gameObject );
		Flasher.FlashWhite( m_owner );

		var text = "+" + m_owner.Strength;
		FloatingText.CreateBonusPointsText( text,
			(int) m_owner.Strength, FloatingTextManager.Instance.PointsAmountPrefabs[ 0 ], m_owner.transform.position,
			 m_owner.Definition.ItemLevel );
	}

	public void CustomCall_EnergyTapped()
	{
		m_owner.GetComponent<Component_Energy>().Event_EnergyHitUI();
		m_owner.Deselect();
		
		m_owner.TryFlyToUIAtScreenLocation( InLevel_UIEventHandler.Instance.Bar_Energy.m_iconSprite.gameObject );
		Flasher.FlashWhite( m_owner );

		FloatingText.CreateCurrencyFloatingText( string.Concat( "+", m_owner.Strength ),
			CurrencyID.Energy, m_owner.transform.position, m_owner.Definition.ItemLevel );
	}
	
	public void CustomCall_TomeTipTapped()
	{
		Component_TomeTipObj comp = m_owner.GetComponent<Component_TomeTipObj>();
		comp.DrawnObjectTapped();
	}

	public void CustomCall_FogAreaTapped_CloudDungeon()
	{
		InLevel_UIEventHandler.Instance.CloudDungeon_LockInfoPanel_Transitioner.Show();
	}

	public void CustomCall_KeyTapped_CloudDungeon()
	{
		var comp = m_owner.GetComponent<Component_KeyIndicator>();
		comp.ShowInfoPopup();
	}

	public void CustomCall_FogAreaTapped()
	{
		m_owner.GetComponent<Component_FogArea>().Tapped();
	}

	public void CustomCall_EggNestTapped()
	{
		m_owner.GetComponent<Component_Nest>().Tapped(m_owner.m_tapsLeft);
		Flasher.FlashWhite(m_owner);
	}

	/// <summary>
	/// Dereferences CustomLootBundle without a null check. It drops bundle items onto free cells
	/// first, then runs the orb pass on whatever count the bundle reports afterwards, saves the
	/// bundle flag and starts its timer. The owner is destroyed whether or not there was loot.
	/// </summary>
	public void CustomCall_StarterPackGoldChestOpen()
	{
		Debug.Log("CustomCall_StarterPackGoldChestOpen---------------------------------------- 0001 ");
		if ( m_owner.CustomLootBundle.HasLoot )
		{
			SetDropCountToItemsLeftInCustomLootBundleIfAvailable();
			DropLoot_NotInOrbs();
			
			SetDropCountToItemsLeftInCustomLootBundleIfAvailable();
			DropLoot_UseLootOrbs();

			LorraVex.GetDB().SetInt( "starter_pack_bundle", 1, false );
			LorraVex.GetBundleService().StartBundleTimer( "starter_pack_bundle", true );

		}

		m_owner.DestroyDrawnObject();

		GGAnalyticsHelper.SendStoreFunnelIAPEvent( "starter_pack", "starterPackClicked",
			PremiumCurrencyPackDefinition.GetStarterPackDefinition(), "camp" ); 
	}

	public void CustomCall_OnTapAlarmBonus()
	{
		Component_AlarmBonus alarmBonus = m_owner.GetComponent<Component_AlarmBonus>();
		if (alarmBonus != null)
		{
			InLevel_UIEventHandler.Instance.ShowTimedBonusObjectOffer(alarmBonus.alarmClock , alarmBonus.GetTimeRemaining() );
		}
	}

	public void CustomCall_StarterPackDialogOpen()
	{
		OpenDialogForTimedBundleOrStarterPack( "starter_pack_bundle", ShopSaveManager.DidPurchaseStarterPack );
	}

	/// <summary>
	/// The lower-cased prefab name serves both as the bundle ID and as the key for the purchase
	/// check.
	/// </summary>
	public void CustomCall_TimedBundleDialogOpen()
	{
		var prefabName = m_owner.Definition.PrefabName.ToLower();
		Debug.Log( $">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>> CustomCall_BundlePurchaseDialogOpen : {m_owner.Definition.PrefabName} -- {m_owner.CustomLootBundle.HasLoot}" );
		OpenDialogForTimedBundleOrStarterPack( prefabName, ShopSaveManager.HasPurchasedTimedBundleChest(prefabName));
	}

	/// <summary>
	/// There are three outcomes. Unpurchased with a running timer opens the purchase modal and
	/// sends analytics. Unpurchased with a missing or expired timer converts the bundle into the
	/// expired bundle's object items, drops them in orbs and removes the owner. Purchased builds
	/// loot from the bundle, drops it, credits its currencies and removes the owner.
	/// </summary>
	private void OpenDialogForTimedBundleOrStarterPack( string bundleId, bool wasBundlePurchased ) {
		Debug.Log( $">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>> CustomCall_BundlePurchaseDialogOpen : {m_owner.Definition.PrefabName} -- {m_owner.CustomLootBundle.HasLoot}" );
		BundleData data = LorraVex.GetBundleService().GetBundle( bundleId );
		if ( !wasBundlePurchased ) {
			TimerData timerData = LorraVex.GetTimerService().GetTimer( bundleId );
			if ( timerData != null && timerData.Status != EnumTimerStatus.EXPIRED ) {
				PopupManager.Show( new ModalTimedBundleDefinition( data ) );
				if ( bundleId.Equals("starter_pack_bundle"))
				{
					GGAnalyticsHelper.SendStoreFunnelIAPEvent( "starter_pack", "itemClicked",
						PremiumCurrencyPackDefinition.GetStarterPackDefinition(), "camp" ); 
					GGAnalyticsHelper.SendStoreFunnelIAPEvent( "starter_pack", "storeOpen",
						PremiumCurrencyPackDefinition.GetStarterPackDefinition(), "camp" );
					GGAnalyticsHelper.SendTimedBundleEvent( "starter_pack", "click", "starter_pack", timerData.RemainingTime );
				}
				else
				{
					GGAnalyticsHelper.SendTimedBundleEvent( "timed_bundle", "click", bundleId, timerData.RemainingTime );
				}
			} 
			else
			{
				// The current loot is cleared and refilled only with OBJECT-type items from the
				// expired bundle. This happens for timed bundles as well as the starter pack.
				m_owner.CustomLootBundle.Clear();
				var data2 = LorraVex.GetBundleService().GetBundle( "starter_pack_expired_bundle" );
				if ( data2 != null && data2.BundleItems != null && data2.BundleItems.Count > 0 )
				{
					for ( int i = 0; i < data2.BundleItems.Count; i++ )
					{
						if ( data2.BundleItems[i].Type == BundleItemType.OBJECT )
						{
							m_owner.CustomLootBundle.AddLoot( data2.BundleItems[i].BundleItemID);
						}
					}
				}

				SetDropCountToItemsLeftInCustomLootBundleIfAvailable();
				DropLoot_UseLootOrbs();
				
				m_owner.DestroyDrawnObject();
			}
		}
		else
		{
			LorraVex.GetBundleService().CreateLootContentsFromBundle( data , m_owner);
			SetDropCountToItemsLeftInCustomLootBundleIfAvailable();
			DropLoot_UseLootOrbs();
			if ( data != null && data.BundleItems != null && data.BundleItems.Count > 0 ) {
				for ( int i = 0; i < data.BundleItems.Count; i++ ) {

					// Currency items are credited directly. Object items already went into the
					// orbs above, and other types are ignored.
					switch ( data.BundleItems[i].Type ) {
						case BundleItemType.COIN:
							Currencies.Credit( CurrencyID.Emblems, data.BundleItems[i].Amount );
							break;
						case BundleItemType.STONE:
							Currencies.Credit( CurrencyID.Stone, data.BundleItems[i].Amount );
							break;
						case BundleItemType.GEM:
							Currencies.Credit( CurrencyID.Premium, data.BundleItems[i].Amount );
							break;
						default:
							break;
					}
				}
			}

			PremiumCurrencyPackDefinition starterPack = PremiumCurrencyPackDefinition.GetStarterPackDefinition();

			Dictionary<string, string> dic = new Dictionary<string, string>();
			dic.Add("rewards", starterPack.DebugAnalyticsStoreItemName );
			GGAnalyticsHelper.SendClaimIAPEvent( starterPack.UnityID , GGJson.Serialize( dic ) ); 	// CLAIMED EVENT
			
			m_owner.DestroyDrawnObject();
		}
	}

	public void CustomCall_ProgressionDupeDialogOpen()
	{
		GGProgressionDupeController.Instance.CustomCall_ProgressionDupeDialogOpen( m_owner );
	}

	public void CustomCall_ProgressionDupePurchasedTap()
	{
		GGProgressionDupeController.Instance.CustomCall_ProgressionDupePurchasedTap( m_owner );
	}

	public void CustomCall_ScorePuzzle_Generator()
	{
		Debug.LogError("Competition events are deprecated!");
	}

	/// <summary>
	/// Empties the whole custom bundle with no free-cell check, then destroys the owner.
	/// CustomLootBundle must be non-null.
	/// </summary>
	public void Drop_Loot_CustomLootOnly()
	{
		m_lootLeftToDrop = m_owner.CustomLootBundle.Count;
		
		while ( m_lootLeftToDrop > 0 )
		{
			DrawnObject newObj = m_owner.CustomLootBundle.DropPrefabLoot();
			Flasher.FlashWhite( m_owner );
			PositionTapSpawn( newObj );
			m_lootLeftToDrop--;
		}
		m_owner.DestroyDrawnObject();
	}
	
	/// <summary>
	/// Uses the bundle count when the bundle has loot. Otherwise the count left by earlier taps
	/// stands.
	/// </summary>
	void DropLoot_ScorePuzzleGenerator()
	{
		SetDropCountToItemsLeftInCustomLootBundleIfAvailable();

		while ( m_lootLeftToDrop > 0 )
		{
			DrawnObject newObj = m_owner.CustomLootBundle.DropPrefabLoot();
			Flasher.FlashWhite( m_owner );
			PositionTapSpawn( newObj );
			m_lootLeftToDrop--;
		}
	}

     public void CustomCall_TapMonument()
     {
         this.gameObject.GetComponent<DragoniaMonument>().Tapped();
     }
     
	/// <summary>
	/// The description text depends on whether the device reports any internet reachability.
	/// </summary>
	public void CustomCall_TapTemporaryObject()
	{
		PopupManager.Show( ModalGeneric1ButtonDefinition.Create()
				.SetTexts( ScriptLocalization.Dialogs.Missing_Art_Title, IsConnectionActive() 
					? ScriptLocalization.Dialogs.Missing_Art_Title_Desc
					: ScriptLocalization.Dialogs.Missing_Art_Offline_Desc )
				.SetConfirmLabel( ScriptLocalization.Script.Button_Okay )
				.SetFocalObject( m_owner.Definition, false ) );
	}

	private static bool IsConnectionActive()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	/// <summary>
	/// Toggles the upgrade UI. Opening initializes it with the owner's strength truncated to an int
	/// as the stars level, and tapping while it is open hides it.
	/// </summary>
	public void CustomCall_DirectUpgrade()
	{
		var directUpgradeObject =  m_owner.GetComponent<DirectUpgradeObject>();
		var upgradeUI = directUpgradeObject.GetDirectUpgradeUI();
		if ( !upgradeUI.isActiveAndEnabled )
		{
			var starsLevel = (int) m_owner.Strength;
			upgradeUI.Init( starsLevel );
			upgradeUI.gameObject.SetActive(true);
		}
		else
		{
			upgradeUI.gameObject.SetActive(false);
		}
	}
}
