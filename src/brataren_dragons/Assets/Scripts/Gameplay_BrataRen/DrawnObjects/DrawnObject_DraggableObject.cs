/*
 * Handles player dragging. While an object is dragged, drag momentum is fed and one shared static
 * highlight marks drop targets, along with an info label. On drop, objects outside the board are
 * sent back to a cell. Target-cell changes go through a chain of overloads that end in one method.
 * That method decides whether the object occupies the target cell, overlaps its occupants for a
 * match, or pushes them, and keeps the push list and its animations in step. Highlight prefab
 * names come from an object's tile footprint, and two placed objects can either be swapped or be
 * matched by overlap.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;
using BrataRen.MergeDragons.Goals;
using BrataRen.MergeDragons;


public partial class DrawnObject
{
	public void StartingDrag()
	{
	}

  public void OnDrag(Vector2 dragDelta)
  {
    WakeUp(true);

    if (m_dragMomentum != null)
      m_dragMomentum.OnDrag(dragDelta);

    if (!Definition.RequiresCellPlacement)
      CheckForMatchPartners_OffGrid();

    // Drop-target feedback is only shown when the current partners are not enough for a match.
    if (!EnoughMatchPartners())
    {
      var dropTarget = GetDropTarget();

      bool displayedFeedbackAboutDroppableTarget = false;
      if (dropTarget != null)
        displayedFeedbackAboutDroppableTarget = UpdateDragTargetFeedback(dropTarget);

      // The base UpdateDragTargetFeedback returns false, so unless an override reports feedback,
      // any visible highlight is hidden.
      if (!displayedFeedbackAboutDroppableTarget &&
          s_dropTargetHighlight != null &&
          s_dropTargetHighlight.activeSelf)
        this.HideDropTargetHighlightAndInfo();
    }
  }

	protected virtual bool UpdateDragTargetFeedback(DrawnObject dropTarget)
	{
    return false;
	}

	protected void ShowDeadDropAutoTapTargetFeedback()
	{
		ShowDropTargetHighlight(this, ScriptLocalization.Script.Activate);
	}

	protected void ShowDropTargetHighlight(DrawnObject dropTarget, string infoText)
	{
		var highlightPrefabName = dropTarget.GetBlueHighlightPrefabName();

		// One highlight object is shared by all objects. Its name stores the prefab it came from,
		// so a different footprint causes it to be destroyed and re-created, while the same
		// footprint reuses and moves it.
		if (s_dropTargetHighlight == null)
		{
			s_dropTargetHighlight = Globals.CreateFromPrefabAt(highlightPrefabName, dropTarget.Root.transform.position);
			s_dropTargetHighlight.name = highlightPrefabName;
		}
		else
		{
			if (s_dropTargetHighlight.name != highlightPrefabName)
			{
				UnityEngine.Object.Destroy(s_dropTargetHighlight);
				s_dropTargetHighlight = Globals.CreateFromPrefabAt(highlightPrefabName, dropTarget.Root.transform.position);
				s_dropTargetHighlight.name = highlightPrefabName;
			}
			else
			{
				s_dropTargetHighlight.SetActive(true);
				s_dropTargetHighlight.transform.position = dropTarget.Root.transform.position;
			}


		}


		s_dropTargetMostRecentTarget = dropTarget;

		InLevel_UIEventHandler.Instance.DropTargetInfo.transform.position = dropTarget.PositionTopCenter;
		InLevel_UIEventHandler.Instance.DropTargetText.SetText(infoText);
		InLevel_UIEventHandler.Instance.DropTargetInfo.SetActive(true);
	}

	protected void HideDropTargetHighlightAndInfo()
	{
		if (s_dropTargetHighlight != null && s_dropTargetHighlight.activeSelf)
			s_dropTargetHighlight.SetActive(false);

		if (InLevel_UIEventHandler.Instance.DropTargetInfo.activeSelf)
			InLevel_UIEventHandler.Instance.DropTargetInfo.SetActive(false);
	}

  /// <summary>
  /// Maps a grid footprint to a prefab name; only 1x1, 1x2, 2x1, 2x2, 3x2 and 3x3 are covered. Any
  /// other footprint, e.g. 3x1, logs an error and falls back to the circle prefab used by off-grid
  /// objects.
  /// </summary>
  public string GetBlueHighlightPrefabName()
  {
    if (!RequiresCellPlacement)
      return "Highlight Circle_Blue1x1";

    if (Definition.WidthInTiles == 1)
    {
      if (Definition.HeightInTiles == 1)
        return "Highlight_Blue1x1";
      else if (Definition.HeightInTiles == 2)
        return "Highlight_Blue1x2";
    }
    else if (Definition.WidthInTiles == 2)
    {
      if (Definition.HeightInTiles == 1)
        return "Highlight_Blue2x1";
      else if (Definition.HeightInTiles == 2)
        return "Highlight_Blue2x2";
    }
    else if (Definition.WidthInTiles == 3)
    {
      if (Definition.HeightInTiles == 2)
        return "Highlight_Blue3x2";
      else if (Definition.HeightInTiles == 3)
        return "Highlight_Blue3x3";
    }

    GuiManager.ErrorMessage("Unhandled object dimensions for finding a blue highlight: " + this + " (" + Definition.WidthInTiles + ", " + Definition.HeightInTiles + ")");
    return "Highlight Circle_Blue1x1";
  }

  public string GetBrownHighlightPrefabName()
  {
    if (!RequiresCellPlacement)
      return "Highlight Circle_Brown1x1";

    if (Definition.WidthInTiles == 1)
    {
      if (Definition.HeightInTiles == 1)
        return "Highlight_Brown1x1";
      else if (Definition.HeightInTiles == 2)
        return "Highlight_Brown1x2";
    }
    else if (Definition.WidthInTiles == 2)
    {
      if (Definition.HeightInTiles == 1)
        return "Highlight_Brown2x1";
      else if (Definition.HeightInTiles == 2)
        return "Highlight_Brown2x2";
    }
    else if (Definition.WidthInTiles == 3)
    {
      if (Definition.HeightInTiles == 2)
        return "Highlight_Brown3x2";
      else if (Definition.HeightInTiles == 3)
        return "Highlight_Brown3x3";
    }

    GuiManager.ErrorMessage("Unhandled object dimensions for finding a Brown highlight: " + this + " (" + Definition.WidthInTiles + ", " + Definition.HeightInTiles + ")");
    return "Highlight Circle_Brown1x1";
  }

  public string GetBlackHighlightPrefabName()
  {
    // In a home area, a tip is shown when the list for this definition has more than two entries
    // and HasTapsAvailable is false.
    if (Game.InAHomeArea && DrawnObjectLists[Definition].Count > 2 && !HasTapsAvailable)
      TomeTip.ShowGameTip(GameTipTypeID.Tip_NonMatchingObjects);

    // Despite the method name, the prefabs returned are the yellow ones.
    if (!RequiresCellPlacement)
      return "Highlight Circle_Yellow1x1";

    if (Definition.WidthInTiles == 1)
    {
      if (Definition.HeightInTiles == 1)
        return "Highlight_Yellow1x1";
      else if (Definition.HeightInTiles == 2)
        return "Highlight_Yellow1x2";
    }
    else if (Definition.WidthInTiles == 2)
    {
      if (Definition.HeightInTiles == 1)
        return "Highlight_Yellow2x1";
      else if (Definition.HeightInTiles == 2)
        return "Highlight_Yellow2x2";
    }
    else if (Definition.WidthInTiles == 3)
    {
      if (Definition.HeightInTiles == 2)
        return "Highlight_Yellow3x2";
      else if (Definition.HeightInTiles == 3)
        return "Highlight_Yellow3x3";
    }

    GuiManager.ErrorMessage("Unhandled object dimensions for finding a Yellow highlight: " + this + " (" + Definition.WidthInTiles + ", " + Definition.HeightInTiles + ")");
    return "Highlight Circle_Yellow1x1";
  }

	public void PlayerDroppedFromDrag()
	{
		LevelUtils.Stats.movesCount += 1;

		if (m_dragMomentum != null)
			m_dragMomentum.DragReleased();

		bool didAutoTap = CheckForDeadDropAutoTapConditions();

		if (didAutoTap)
		{
			Tapped();
			HideDropTargetHighlightAndInfo();
		}

		// A grid object dropped outside the board switches to swooping to a cell, and is flagged
		// as a user-directed swoop. An off-grid object is re-placed only when it leaves the wider
		// bounds and its definition does not allow far drops.
		if (Definition.RequiresCellPlacement && !Board.Instance.InBounds_WorldSpace(Position2D))
		{
			SetMatchState(MatchStateID.SwoopingToCell);
			m_userDirectedOnGridSwoop = true;
		}
		else if (!Definition.RequiresCellPlacement && !Definition.CanDropFarOutOfBounds && !Board.Instance.InWideBounds_WorldSpace(Root.transform.position))
			Globals.SwoopDropToFreeMetaCell(this);

		CheckForDropOnMonsterActionTarget(true);

		if (s_dropTargetHighlight != null && s_dropTargetHighlight.activeSelf)
			HideDropTargetHighlightAndInfo();
	}

	private bool CheckForDeadDropAutoTapConditions()
	{
		return false;
	}

	private void HideAnyDeadDropAutoTargetFeedback()
	{
	}

	public void UpdateDragOrClickTargetCell(MetaCell metaCell)
	{
		UpdateDragOrClickTargetCell(metaCell, false);
	}

	public void UpdateDragOrClickTargetCell(MetaCell newTargetCell, bool createGreenArrowFeedback)
	{
		UpdateDragOrClickTargetCell(newTargetCell, createGreenArrowFeedback, false);
	}

	public void UpdateDragOrClickTargetCell(MetaCell newTargetCell, bool createGreenArrowFeedback, bool expectCurrentTargetMetaCellToBeNull)
	{
		UpdateDragOrClickTargetCell(newTargetCell, createGreenArrowFeedback, expectCurrentTargetMetaCellToBeNull, false);
	}

	/// <summary>
	/// The shorter overloads call this one, defaulting every flag to false. A null target clears
	/// the push list and returns.
	/// </summary>
	public void UpdateDragOrClickTargetCell(MetaCell newTargetCell, bool createGreenArrowFeedback, bool expectCurrentTargetMetaCellToBeNull, bool forceOccupyNewTargetImmediately)
	{
		if (newTargetCell == null)
		{
			ClearCurrentPushList();
			return;
		}
		
		if (CheckForDeadDropAutoTapConditions())
			ShowDeadDropAutoTapTargetFeedback();
		else
			HideAnyDeadDropAutoTargetFeedback();

		// A missing current target is logged unless the caller said to expect it, as the
		// overlap-match path in TrySwapObjectWith_OrMatchOverlap does.
		if (m_targetMetaCell == null)
		{
			if (!expectCurrentTargetMetaCellToBeNull)
				GuiManager.ErrorMessage("Existing target metacell is null in UpdateDragTargetCell()");
		}
		else
		{
			// When forcing, the new cell is occupied at once and the same-cell early return is
			// skipped.
			if (forceOccupyNewTargetImmediately)
				OccupyMetaCell(newTargetCell);
			else
			{
				if (m_targetMetaCell.Equals(newTargetCell)) //WE DIDN'T CHANGE TARGET METACELLS, SO DON'T TOUCH ANYTHING EXCEPT POSSIBLY THE PUSH LIST
					return;
			}
		}

		bool pushedListOccurred = false;

		// An equal cell is replaced by the object's own cell instance, so the stored target is
		// that same object.
		if (newTargetCell.Equals(m_metaCell))
			newTargetCell = m_metaCell;

		MetaCell oldTargetCell = m_targetMetaCell; 	//Save for check after		

		m_targetMetaCell = newTargetCell;


		RemoveGreenArrow();

		if (oldTargetCell != null)
			oldTargetCell.UnhighlightAnyRedCells();

		ClearMatchPartners();

		SetMatchState(MatchStateID.SwoopingToCell);

		bool needsHighlighting = true;

		// There are three outcomes. A free cell is occupied. An overlap cell is taken only with
		// enough partners, and otherwise its occupants are pushed if possible. A cell that can
		// only be pushed keeps the push list. Anything else leaves needsHighlighting true.
		if (m_targetMetaCell.CanBeOccupiedBy(this))
		{
			TryOccupyTargetCell();
			CheckForMatchPartners();

			if (createGreenArrowFeedback)
				AddGreenArrow(m_targetMetaCell.Center);

			needsHighlighting = false;
		}
		else if (m_targetMetaCell.CanBeOverlapOccupiedBy(this))
		{
			CheckForMatchPartners();

			if (EnoughMatchPartners())
			{
				OverlapOccupyMetaCell(m_targetMetaCell);

				needsHighlighting = false;
			}
			else if (m_targetMetaCell.OccupantsCanBePushedOutAndOccupiedBy(this))
			{
				needsHighlighting = false;
				pushedListOccurred = true;
				UpdatePushListForNewTargetMetaCell();
			}
		}
		else if (m_targetMetaCell.OccupantsCanBePushedOutAndOccupiedBy(this))  //CAN PUSH ONLY
		{
			CheckForMatchPartners();
			needsHighlighting = false;
			pushedListOccurred = true;
		}

		if (needsHighlighting)
			m_targetMetaCell.HighlightRed_AnyObstructingCells(this);

		if (pushedListOccurred)
			UpdatePushListForNewTargetMetaCell();
		else
			ClearCurrentPushList();
	}

	void UpdatePushListForNewTargetMetaCell()
	{
		// Makes the push list match the target's occupants. Stale entries are removed, walking
		// backward so removals do not shift unvisited indexes, and new ones are added. Only the
		// changed entries start or stop their push animations.
		var newPushList = m_targetMetaCell.GetOccupants();

		if (m_pushList == null && newPushList == null)
			return;

		if (m_pushList != null && newPushList != null)
		{
			for (int i = m_pushList.Count - 1; i >= 0; i--)
			{
				if (!newPushList.Contains(m_pushList[i]))
					RemoveFromPushList(i);
			}
		}

		if (newPushList == null && m_pushList != null)
			ClearCurrentPushList();

		if (newPushList != null)
		{
			if (m_pushList == null)
				m_pushList = new List<DrawnObject>();

			foreach (var item in newPushList)
			{
				if (!m_pushList.Contains(item))
					AddToPushList(item, m_targetMetaCell);
			}
		}
	}

	void ClearCurrentPushList()
	{
		if (m_pushList == null || m_pushList.Count == 0)
			return;

		// Walks backward so each RemoveAt leaves earlier indexes valid; the list object itself is
		// kept for reuse.
		for (int i = m_pushList.Count - 1; i >= 0; i--)
			RemoveFromPushList(i);
	}

	void AddToPushList(DrawnObject newPushedObj, MetaCell pushZone)
	{
		m_pushList.Add(newPushedObj);
		ObjectAnim.PlayPushed(newPushedObj, pushZone);
	}

	void RemoveFromPushList(int atIndex)
	{
		var removeObj = m_pushList[atIndex];
		m_pushList.RemoveAt(atIndex);
		ObjectAnim.StopPushed(removeObj);
	}

	public bool Dragging_CanBeMovedMOM()
	{
		// Only an Idle object may be moved, so objects that are matching, swooping or reserved are
		// excluded.
		return MatchState == MatchStateID.Idle;
	}

	public bool TrySwapObjectWith_OrMatchOverlap(DrawnObject obj)
	{
		if (obj == null)
			return false;

		if (obj == this)
		{
			GuiManager.ErrorMessage("Trying to Swap An Object with Itself in TrySwapObjectWith_OrMatchOverlap(): " + this);
			return false;
		}

		if (m_metaCell == null || obj.m_metaCell == null)
			return false;

		// Both objects must be placed grid objects in a draggable state; otherwise nothing changes
		// and false is returned.
		if (!Definition.RequiresCellPlacement || !obj.Definition.RequiresCellPlacement)
			return false;

		if (!IsInADraggableState() || !obj.IsInADraggableState())
			return false;

		// With the same definition, an overlap-allowed cell and enough partners around the other
		// object's cell, this object targets that cell with a green arrow so a match forms;
		// otherwise the two objects swap cells.
		if (Definition == obj.Definition && obj.m_metaCell.CanBeOverlapOccupiedBy(this) && CheckForEnoughMatchPartnersWithRespectToCell(obj.m_metaCell))
		{
			UpdateDragOrClickTargetCell(obj.m_metaCell, true, true);
			return true;
		}
		else
			return SwapMetaCellsWith(obj);
	}
}
