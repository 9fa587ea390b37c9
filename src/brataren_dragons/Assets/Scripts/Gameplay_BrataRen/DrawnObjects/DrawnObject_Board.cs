using System;
using UnityEngine;
using System.Collections.Generic;
using BrataRen.MergeDragons;

// The board side of DrawnObject: where it stands (root position, cells), how it moves (swoops, flying to the UI),
// which objects it matches with, selection and taps, and its way to death.
public partial class DrawnObject
{
	private const int k_minObjectsForAMatch = 3;

	private static DrawnObject s_selectedObject;

	#region POSITION
	public void SetRootPosition(Vector3 position)
	{
		m_root.transform.position = position;
	}

	public void SetRootPosition(float x, float y)
	{
		SetRootPosition(new Vector3(x, y, m_root.transform.position.z));
	}

	public void SetRootPosition(float x, float y, float z)
	{
		SetRootPosition(new Vector3(x, y, z));
	}

	public void SetLocalRootPosition(float x, float y, float z)
	{
		m_root.transform.localPosition = new Vector3(x, y, z);
	}

	// Places the object so that what is drawn (not the root) is at the given point.
	public void SetDrawnPosition(Vector3 position)
	{
		Vector3 animOffset = m_localPositionAnimTarget.transform.localPosition;
		SetRootPosition(position.x - animOffset.x, position.y - animOffset.y, Z);
	}

	public void MoveRootPositionAtSpeedInDirection(Vector2 direction, float speed)
	{
		Vector3 step = ((Vector3)direction).normalized * speed * Time.deltaTime;
		SetRootPosition(X + step.x, Y + step.y);
	}

	public void ScaleRestingScale(float factor)
	{
		m_restingScale *= factor;
	}

	public void RestoreLocalScale()
	{
		transform.localScale = m_restingScale;
	}

	// Objects with a limited number of taps or harvests shrink as they are used up.
	public void RefreshShrinkScaleFromTapOrHarvest()
	{
		bool limitedTaps = Definition.TapBehavior != null && !Definition.InfiniteTaps && m_startingTaps > 0;
		bool limitedHarvests = Definition.HarvestIsExhaustible && m_startingHarvestCharges > 0;
		if (!limitedTaps && !limitedHarvests)
			return;

		int total = (limitedTaps ? m_tapsLeft : 0) + (limitedHarvests ? m_harvestChargesLeft : 0);
		int starting = (limitedTaps ? m_startingTaps : 0) + (limitedHarvests ? m_startingHarvestCharges : 0);
		if (total == m_lastHarvestTapChargeTotalForShrink)
			return;
		m_lastHarvestTapChargeTotalForShrink = total;

		float fraction = Mathf.Clamp01((float)total / starting);
		transform.localScale = m_restingScale * (k_MIN_SHRINK_SCALE_FROM_TAP_AND_HARVEST + (1f - k_MIN_SHRINK_SCALE_FROM_TAP_AND_HARVEST) * fraction);
	}

	public void MoveOffGridObjInBoundsIfNeeded()
	{
		if (RequiresCellPlacement || Definition.CanDropFarOutOfBounds)
			return;
		if (!Singleton<Board>.Instance.InWideBounds_WorldSpace(Root.transform.position))
			Globals.JumpDropToFreeMetaCell(this);
	}

	public bool Intersects(Enemy enemy)
	{
		Bounds a = Renderer.bounds;
		Bounds b = enemy.Renderer.bounds;
		return a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y;
	}

	public bool HasSavablePosition()
	{
		return m_root != null && MatchState != MatchStateID.BeingCarried;
	}
	#endregion POSITION

	#region STATES
	public bool HasCategory(CategoryID category)
	{
		return Definition.HasCategory(category);
	}

	public bool Idle()
	{
		return MatchState == MatchStateID.Idle;
	}

	public bool IsDying()
	{
		return MatchState == MatchStateID.Dying || MatchState == MatchStateID.Death;
	}

	private bool IsIconOrGone
	{
		get
		{
			return IsIcon || MatchState == MatchStateID.Icon || MatchState == MatchStateID.DrawOnly || MatchState == MatchStateID.Death || MatchState == MatchStateID.Dying;
		}
	}

	public bool IsInASelectableState()
	{
		return !IsIconOrGone && MatchState != MatchStateID.Matching && MatchState != MatchStateID.FlyingToUI && MatchState != MatchStateID.Keyhole;
	}

	// Objects lying on dead land stay where they are until the land is healed.
	public bool IsInADraggableState()
	{
		if (!Definition.Draggable || Dead || !IsInASelectableState())
			return false;
		return MatchState == MatchStateID.None || MatchState == MatchStateID.Idle || MatchState == MatchStateID.PostSwoopStillSelected ||
			   MatchState == MatchStateID.SwoopingToCell || MatchState == MatchStateID.SwoopingToOffGridLocation;
	}

	public bool IsInAKillableState()
	{
		return IsInASelectableState() && MatchState != MatchStateID.BeingCarried && MatchState != MatchStateID.ReservedForMatch;
	}

	public bool IsInASellableState(bool ignoreSellable)
	{
		return IsInASelectableState() && !Dead && (ignoreSellable || Definition.GetIsSellable(Game.InAnEventArea));
	}

	public bool CanLoseLifetimeRightNow()
	{
		return !Dead && !IsIconOrGone && MatchState != MatchStateID.BeingCarried && MatchState != MatchStateID.Matching;
	}

	public bool CanSpawnObjectsRightNow()
	{
		return !Dead && !IsIconOrGone && (MatchState == MatchStateID.Idle || MatchState == MatchStateID.PostSwoopStillSelected);
	}

	public bool ShouldCheckForSpriteFlip()
	{
		return !IsIconOrGone && MatchState != MatchStateID.BeingCarried;
	}

	// Icons, the dying, what flies to the HUD (credited at its tap), fog and fog labels are not kept in the level file (the fog map restores the fog).
	public bool ShouldSave()
	{
		return !IsIconOrGone && MatchState != MatchStateID.FlyingToUI && !Definition.IsFog && GetComponent<Component_FogArea>() == null;
	}

	public string GetDescriptionForInfoBar()
	{
		return Definition.DescriptionShort_Base;
	}

	public static List<DrawnObject> GetCanBringHomeList()
	{
		List<DrawnObject> list = new List<DrawnObject>();
		foreach (DrawnObject obj in GetAllDrawnObjects())
		{
			if (obj.ShouldSave() && !obj.Dead && (obj.IsAMonster || obj.Definition.ForceIntoTakeHomeList))
				list.Add(obj);
		}
		return list;
	}
	#endregion STATES

	#region SELECTION AND TAPS
	public void Select()
	{
		if (s_selectedObject != null && s_selectedObject != this)
			s_selectedObject.Deselect();
		s_selectedObject = this;
		if (m_selected)
			return;
		m_selected = true;
		if (m_highlight == null)
		{
			m_highlight = Globals.CreateFromPrefabAt(GetBlueHighlightPrefabName(), Root.transform.position);
			if (m_highlight != null)
				m_highlight.transform.parent = Root.transform;
		}
		if (InLevel_UIEventHandler.Exists)
			InLevel_UIEventHandler.Instance.ObjectInfoBar.ShowFor(this);
	}

	public void Deselect()
	{
		if (s_selectedObject == this)
			s_selectedObject = null;
		if (!m_selected)
			return;
		m_selected = false;
		RemoveHighlight();
		if (MatchState == MatchStateID.PostSwoopStillSelected)
			SetMatchState(MatchStateID.Idle);
		if (InLevel_UIEventHandler.Exists)
			InLevel_UIEventHandler.Instance.ObjectInfoBar.ObjectDeselected(this);
	}

	public static void DeselectAll()
	{
		if (s_selectedObject != null)
			s_selectedObject.Deselect();
	}

	public void RemoveHighlight()
	{
		if (m_highlight != null)
		{
			Destroy(m_highlight);
			m_highlight = null;
		}
	}

	public void AddGreenArrow(Vector3 position)
	{
		RemoveGreenArrow();
		m_greenDownArrow = Create("GreenDownArrow_Root");
		if (m_greenDownArrow == null)
			return;
		m_greenDownArrow.InitAsDrawOnly();
		m_greenDownArrow.SetRootPosition(position.x, position.y);
	}

	public void RemoveGreenArrow()
	{
		if (m_greenDownArrow != null)
		{
			m_greenDownArrow.DestroyDrawnObject_Immediate();
			m_greenDownArrow = null;
		}
	}

	// The player tapped this object: it is selected, and used if it has a tap left.
	public void Tapped()
	{
		if (!IsInASelectableState())
			return;
		Select();
		TriggerTapBehavior();
	}

	public void TriggerTapBehavior()
	{
		if (Definition.TapBehavior == null || !HasTapsAvailable || OnTapRequiresPayment || Dead)
			return;

		if (!Definition.InfiniteTaps)
			m_tapsLeft--;
		Definition.EverTapped = true;
		TryRemoveTapArrow();

		Component_OnTapBehavior tapBehavior = GetComponent<Component_OnTapBehavior>();
		if (tapBehavior == null)
			tapBehavior = gameObject.AddComponent<Component_OnTapBehavior>();
		tapBehavior.Tap();
		RefreshShrinkScaleFromTapOrHarvest();
	}

	public void TryReplenishTap()
	{
		if (m_tapsLeft >= m_startingTaps)
			return;
		m_tapsLeft++;
		if (m_tapVisualizer != null)
			m_tapVisualizer.TapAmountChanged();
		RefreshShrinkScaleFromTapOrHarvest();
	}

	public void ShowConfirmationPopup()
	{
		FloatingText.CreateInfoText(Definition.ActionText, InfoTextColorID.Green, this);
		ForceAddTapArrow();
	}
	#endregion SELECTION AND TAPS

	#region CELLS
	public void OccupyMetaCell(MetaCell metaCell)
	{
		VacateMetaCell();
		foreach (Cell cell in metaCell.Cells)
		{
			if (cell != null)
				cell.Occupant = this;
		}
		m_metaCell = metaCell;
		m_targetMetaCell = metaCell;
		// A new object placed in its cells is at rest there (one on its way swoops and rests when it arrives).
		if (MatchState == MatchStateID.None)
			SetMatchState(MatchStateID.Idle);

		if (m_initialized || !MakeImmuneToDeathOnCreation)
		{
			if (metaCell.HasAnyDeadCells())
				TryAddDeathComponents();
			else
				TryRemoveDeathComponents();
		}
	}

	// Moves onto cells held by objects of its own kind, which the match will use up.
	public void OverlapOccupyMetaCell(MetaCell metaCell)
	{
		VacateMetaCell();
		foreach (Cell cell in metaCell.Cells)
		{
			if (cell != null && !cell.Occupied)
				cell.Occupant = this;
		}
		m_metaCell = metaCell;
		m_targetMetaCell = metaCell;
	}

	// Leaving its cells because it merged heals the dead land under it.
	public void VacateMetaCell()
	{
		if (m_metaCell == null)
			return;
		bool merged = m_deathReason == DeathReasonID.SlaveMatched || m_deathReason == DeathReasonID.MasterMatched;
		bool healedLand = false;
		foreach (Cell cell in m_metaCell.Cells)
		{
			if (cell == null)
				continue;
			if (cell.Occupant == this)
				cell.Occupant = null;
			if (merged && cell.Dead)
			{
				cell.DeathComponent.InstantHeal();
				healedLand = true;
			}
		}
		m_metaCell = null;
		if (healedLand)
			GoalManager.MatchOnDeadLand(this);
	}

	public void TryOccupyTargetCell()
	{
		if (m_targetMetaCell != null && m_targetMetaCell.CanBeOccupiedBy(this))
			OccupyMetaCell(m_targetMetaCell);
	}

	public bool SwapMetaCellsWith(DrawnObject other)
	{
		if (other == null || other == this || m_metaCell == null || other.m_metaCell == null || !HasSameMetaCellSizeAs(other))
			return false;
		MetaCell mine = m_metaCell;
		MetaCell theirs = other.m_metaCell;
		VacateMetaCell();
		other.VacateMetaCell();
		OccupyMetaCell(theirs);
		other.OccupyMetaCell(mine);
		TrySwitchToSwooping();
		other.TrySwitchToSwooping();
		return true;
	}

	// What the dragged object is over: the object on the cell under it.
	public DrawnObject GetDropTarget()
	{
		Cell cell = Singleton<Board>.Instance.GetCell(X, Y);
		if (cell == null || !cell.Occupied || cell.Occupant == this)
			return null;
		return cell.Occupant;
	}

	// A dragon dropped on a dragon home goes in to sleep there.
	public void CheckForDropOnMonsterActionTarget(bool dropped)
	{
		if (!dropped || !IsAMonster)
			return;
		DrawnObject target = GetDropTarget();
		if (target == null || !target.HasCategory(CategoryID.MonsterHouse))
			return;
		Component_MonsterHome home = target.GetComponent<Component_MonsterHome>();
		if (home != null && home.HasSleepSpace)
			home.EnterHome(AsMonster, HomeEnterReasonID.Sleep, false);
	}
	#endregion CELLS

	#region SWOOP
	public void TrySwitchToSwooping()
	{
		if (IsIconOrGone || MatchState == MatchStateID.Matching)
			return;
		if (RequiresCellPlacement)
		{
			if (m_targetMetaCell != null)
				SetMatchState(MatchStateID.SwoopingToCell);
		}
		else
			SwoopOffGridTo(X, Y);
	}

	public void SwoopOffGridTo(float x, float y)
	{
		m_offGridSwoopTarget = new Vector2(x, y);
		SetMatchState(MatchStateID.SwoopingToOffGridLocation);
	}

	// Covers a share of the way each 60th of a second; true once there.
	private bool SwoopTowards(Vector2 target)
	{
		Vector2 offset = target - Position2D;
		Vector2 step = offset * k_SwoopDistanceRatioToCoverPer60thSecond * (Time.deltaTime * 60f);
		if (offset.magnitude <= k_SwoopDistanceTolerance || step.magnitude + k_SwoopForceCompleteTolerance >= offset.magnitude)
		{
			SetRootPosition(target.x, target.y);
			return true;
		}
		Vector2 pos = Position2D + step;
		SetRootPosition(pos.x, pos.y);
		return false;
	}

	private void FinishSwoop(bool userDirected)
	{
		SetMatchState(m_selected ? MatchStateID.PostSwoopStillSelected : MatchStateID.Idle);
		if (userDirected)
			TryFindAndTriggerAnyMerges();
	}

	public void Update_SwoopToCell()
	{
		if (InputManager.DraggedObject == this)
			return;
		MetaCell target = m_targetMetaCell ?? m_metaCell;
		if (target == null)
		{
			SetMatchState(MatchStateID.Idle);
			return;
		}
		// Dropped on cells others hold: the occupants the drag listed are pushed out, or it goes back to its own cells.
		if (m_metaCell != target && !target.CanBeOccupiedBy(this))
		{
			target.UnhighlightAnyRedCells();
			if (m_pushList != null && m_pushList.Count > 0 && target.OccupantsCanBePushedOutAndOccupiedBy(this))
				PushOutOccupants(target);
			else if (m_metaCell != null)
				target = m_targetMetaCell = m_metaCell;
		}
		if (m_metaCell != target && target.CanBeOccupiedBy(this))
			OccupyMetaCell(target);
		if (!SwoopTowards(new Vector2(target.X, target.Y)))
			return;
		bool userDirected = m_userDirectedOnGridSwoop;
		m_userDirectedOnGridSwoop = false;
		FinishSwoop(userDirected);
	}

	// The pushed objects leave the cells for the free cells nearest them, and this object takes the cells.
	private void PushOutOccupants(MetaCell target)
	{
		List<DrawnObject> pushed = m_pushList;
		m_pushList = null;
		foreach (DrawnObject obj in pushed)
		{
			ObjectAnim.StopPushed(obj, true);
			obj.VacateMetaCell();
		}
		OccupyMetaCell(target);
		foreach (DrawnObject obj in pushed)
			Globals.SwoopDropToFreeMetaCell(obj);
	}

	public void Update_SwoopToOffGridLocation()
	{
		if (InputManager.DraggedObject == this)
			return;
		if (!SwoopTowards(m_offGridSwoopTarget))
			return;
		bool userDirected = m_userDirectedOffGridSwoop;
		m_userDirectedOffGridSwoop = false;
		TryAddDeathComponents();
		FinishSwoop(userDirected);
	}
	#endregion SWOOP

	#region FLY TO UI
	public void TryFlyToUIAtScreenLocation(GameObject uiTarget)
	{
		TryFlyToUIAtScreenLocation(uiTarget, null);
	}

	public void TryFlyToUIAtScreenLocation(GameObject uiTarget, Action onHitUI)
	{
		m_uiTarget = uiTarget;
		m_hitUICallback = (onHitUI == null) ? null : new Game.Delegate_VoidNoParams(onHitUI);
		VacateMetaCell();
		SetMatchState(MatchStateID.FlyingToUI);
		if (uiTarget == null)
		{
			ReachedUI();
			return;
		}
	}

	public void Update_FlyingToUI()
	{
		if (m_uiTarget == null)
		{
			ReachedUI();
			return;
		}
		Vector3 target = GuiManager.GetWorldPositionOfGUI(m_uiTarget);
		Vector2 offset = new Vector2(target.x, target.y) - Position2D;
		float speed = k_FlyToUISpeed_ScreenCoveredPerSecond * 2f * CameraManager.Camera.orthographicSize;
		float step = speed * Time.deltaTime;
		if (offset.magnitude <= step)
		{
			SetRootPosition(target.x, target.y);
			ReachedUI();
			return;
		}
		Vector2 pos = Position2D + offset * (step / offset.magnitude);
		SetRootPosition(pos.x, pos.y);
	}

	private void ReachedUI()
	{
		Game.Delegate_VoidNoParams callback = m_hitUICallback;
		m_hitUICallback = null;
		m_uiTarget = null;
		if (callback != null)
			callback();
		if (MatchState == MatchStateID.FlyingToUI)
			DestroyDrawnObject(DeathReasonID.ReachedTarget);
	}
	#endregion FLY TO UI

	#region DEATH
	// Starts the object's death: it shrinks away over the given time (or at once when instakilled), then is gone.
	public bool TrySetToSetToDying(DeathReasonID reason, bool instaKill = false, float secondsToDie = -1f)
	{
		if (!IsInAKillableState())
			return false;
		m_deathReason = reason;
		m_instakillOverride = instaKill;
		m_deathTimer = new Timer(secondsToDie >= 0f ? secondsToDie : k_timeToShrinkAndDie);
		if (s_selectedObject == this)
			Deselect();
		SetMatchState(MatchStateID.Dying);
		return true;
	}

	public void TriggerDeathLootTableAndKillMe()
	{
		DestroyDrawnObject(m_deathReason);
	}
	#endregion DEATH

	#region MATCH PARTNERS
	// A partner is an object of the same definition, in place on the board and free to merge (dead ones too: merging heals).
	private bool IsMatchPartnerFor(DrawnObject other)
	{
		if (other == null || other == this || other.Definition != Definition)
			return false;
		return other.MatchState == MatchStateID.Idle || other.MatchState == MatchStateID.PostSwoopStillSelected;
	}

	// Walks from the given cells to touching cells, cell to cell, collecting every touching object of this definition.
	private List<DrawnObject> FindMatchPartnersFrom(MetaCell start)
	{
		List<DrawnObject> partners = new List<DrawnObject>();
		if (start == null)
			return partners;
		Queue<Cell> toVisit = new Queue<Cell>();
		HashSet<Cell> seen = new HashSet<Cell>();
		foreach (Cell cell in start.Cells)
		{
			if (cell != null && seen.Add(cell))
				toVisit.Enqueue(cell);
		}
		while (toVisit.Count > 0)
		{
			Cell cell = toVisit.Dequeue();
			foreach (Cell next in new Cell[] { cell, cell.m_left, cell.m_right, cell.m_up, cell.m_down })
			{
				if (next == null)
					continue;
				DrawnObject occupant = next.Occupant;
				if (partners.Contains(occupant) || !IsMatchPartnerFor(occupant) || occupant.m_metaCell == null)
					continue;
				partners.Add(occupant);
				foreach (Cell partnerCell in occupant.m_metaCell.Cells)
				{
					if (partnerCell != null && seen.Add(partnerCell))
						toVisit.Enqueue(partnerCell);
				}
			}
		}
		return partners;
	}

	private void SetMatchPartners(List<DrawnObject> partners)
	{
		ClearMatchPartners();
		if (!Definition.Matchable || DEBUG.DisableMatching || partners.Count + 1 < k_minObjectsForAMatch)
			return;
		m_matchPartners = partners;
		foreach (DrawnObject partner in partners)
			partner.SetMatchState(MatchStateID.ReservedForMatch);
	}

	public void CheckForMatchPartners()
	{
		ClearMatchPartners();
		SetMatchPartners(FindMatchPartnersFrom(m_targetMetaCell ?? m_metaCell));
	}

	public bool CheckForEnoughMatchPartnersWithRespectToCell(MetaCell metaCell)
	{
		return Definition.Matchable && FindMatchPartnersFrom(metaCell).Count + 1 >= k_minObjectsForAMatch;
	}

	// Off the grid, objects touch when they lie in the same or neighbouring cells.
	public void CheckForMatchPartners_OffGrid()
	{
		ClearMatchPartners();
		List<DrawnObject> partners = new List<DrawnObject>();
		Board board = Singleton<Board>.Instance;
		Cell start = board.GetCell(X, Y);
		if (start != null && DrawnObjectLists.ContainsKey(Definition))
		{
			board.UpdateOffGridMatchLocations(DrawnObjectLists[Definition]);
			Queue<Cell> toVisit = new Queue<Cell>();
			HashSet<Cell> seen = new HashSet<Cell>();
			toVisit.Enqueue(start);
			seen.Add(start);
			while (toVisit.Count > 0)
			{
				Cell cell = toVisit.Dequeue();
				foreach (Cell next in new Cell[] { cell, cell.m_left, cell.m_right, cell.m_up, cell.m_down })
				{
					if (next == null)
						continue;
					bool holdsPartner = false;
					foreach (DrawnObject obj in next.OffGridMatchObjects)
					{
						if (obj == this && next == start)
							holdsPartner = true;
						if (partners.Contains(obj) || obj.RequiresCellPlacement || !IsMatchPartnerFor(obj) || board.GetCell(obj.X, obj.Y) != next)
							continue;
						partners.Add(obj);
						holdsPartner = true;
					}
					if (holdsPartner && seen.Add(next))
						toVisit.Enqueue(next);
				}
			}
		}
		SetMatchPartners(partners);
	}

	public bool EnoughMatchPartners()
	{
		return m_matchPartners != null && m_matchPartners.Count + 1 >= k_minObjectsForAMatch;
	}

	public void ClearMatchPartners()
	{
		if (m_matchPartners == null)
			return;
		List<DrawnObject> partners = m_matchPartners;
		m_matchPartners = null;
		foreach (DrawnObject partner in partners)
		{
			if (partner != null && partner.MatchState == MatchStateID.ReservedForMatch)
				partner.ReleaseMatchReservation();
		}
	}
	#endregion MATCH PARTNERS
}
