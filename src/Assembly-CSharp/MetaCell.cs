using System;
using System.Collections.Generic;
using UnityEngine;

// A w x h block of board cells, named by its lower-left cell (the anchor): the room an object takes on the board.
public class MetaCell
{
	public int m_xIndex;
	public int m_yIndex;
	public int m_widthInCells;
	public int m_heightInCells;

	private List<GameObject> m_redHighlights;

	public MetaCell(int xIndex, int yIndex, int widthInCells, int heightInCells)
	{
		this.m_xIndex = xIndex;
		this.m_yIndex = yIndex;
		this.m_widthInCells = widthInCells;
		this.m_heightInCells = heightInCells;
	}

	public Cell Anchor { get { return Singleton<Board>.Instance.GetCell(this.m_xIndex, this.m_yIndex, false, false); } }
	public bool HasCell { get { return this.Anchor != null; } }
	public int Area { get { return this.m_widthInCells * this.m_heightInCells; } }
	public Vector3 Center
	{
		get
		{
			Vector2 center = Board.MapGridToWorld((float)this.m_xIndex + this.m_widthInCells / 2f, (float)this.m_yIndex + this.m_heightInCells / 2f);
			return new Vector3(center.x, center.y, 0f);
		}
	}
	public float X { get { return this.Center.x; } }
	public float Y { get { return this.Center.y; } }

	// Every cell of the block, null where the board has a hole or ends.
	public List<Cell> Cells
	{
		get
		{
			List<Cell> cells = new List<Cell>();
			for (int i = this.m_xIndex; i < this.m_xIndex + this.m_widthInCells; i++)
			{
				for (int j = this.m_yIndex; j < this.m_yIndex + this.m_heightInCells; j++)
					cells.Add(Singleton<Board>.Instance.GetCell(i, j, false, false));
			}
			return cells;
		}
	}

	public bool Occupied
	{
		get
		{
			foreach (Cell cell in this.Cells)
			{
				if (cell != null && cell.Occupied)
					return true;
			}
			return false;
		}
	}

	private static bool IsLockedKeyhole(Cell cell)
	{
		return cell.IsKeyhole && !cell.IsUnlocked;
	}

	public bool MeetsRequirements(bool allowOccupiedCells, bool allowDeadCells, bool allowStickyCells)
	{
		foreach (Cell cell in this.Cells)
		{
			if (cell == null)
				return false;
			if (!allowOccupiedCells && cell.Occupied)
				return false;
			if (!allowDeadCells && cell.Dead)
				return false;
			if (!allowStickyCells && IsLockedKeyhole(cell))
				return false;
		}
		return true;
	}

	public bool CanBeOccupiedBy(DrawnObject obj)
	{
		foreach (Cell cell in this.Cells)
		{
			if (cell == null || IsLockedKeyhole(cell))
				return false;
			if (cell.Occupied && cell.Occupant != obj)
				return false;
		}
		return true;
	}

	// Standing on objects of its own kind is allowed: that is where a match forms.
	public bool CanBeOverlapOccupiedBy(DrawnObject obj)
	{
		foreach (Cell cell in this.Cells)
		{
			if (cell == null || IsLockedKeyhole(cell))
				return false;
			if (cell.Occupied && cell.Occupant != obj && cell.Occupant.Definition != obj.Definition)
				return false;
		}
		return true;
	}

	public bool OccupantsCanBePushedOutAndOccupiedBy(DrawnObject obj)
	{
		foreach (Cell cell in this.Cells)
		{
			if (cell == null || IsLockedKeyhole(cell))
				return false;
			if (cell.Occupied && cell.Occupant != obj && (!cell.Occupant.RequiresCellPlacement || !cell.Occupant.IsInADraggableState()))
				return false;
		}
		return true;
	}

	public List<DrawnObject> GetOccupants()
	{
		List<DrawnObject> occupants = null;
		foreach (Cell cell in this.Cells)
		{
			if (cell == null || !cell.Occupied)
				continue;
			if (occupants == null)
				occupants = new List<DrawnObject>();
			if (!occupants.Contains(cell.Occupant))
				occupants.Add(cell.Occupant);
		}
		return occupants;
	}

	public bool HasAnyDeadCells()
	{
		foreach (Cell cell in this.Cells)
		{
			if (cell != null && cell.Dead)
				return true;
		}
		return false;
	}

	public int GetAverageDeathLevel()
	{
		int total = 0;
		int count = 0;
		foreach (Cell cell in this.Cells)
		{
			if (cell == null)
				continue;
			count++;
			if (cell.Dead)
				total += cell.DeathComponent.DeadLevel.Level;
		}
		return (count == 0) ? 0 : Mathf.RoundToInt((float)total / (float)count);
	}

	public bool SharesXorYOverlap(MetaCell other)
	{
		bool xOverlap = this.m_xIndex < other.m_xIndex + other.m_widthInCells && other.m_xIndex < this.m_xIndex + this.m_widthInCells;
		bool yOverlap = this.m_yIndex < other.m_yIndex + other.m_heightInCells && other.m_yIndex < this.m_yIndex + this.m_heightInCells;
		return xOverlap || yOverlap;
	}

	public void HighlightRed_AnyObstructingCells(DrawnObject obj)
	{
		this.UnhighlightAnyRedCells();
		this.m_redHighlights = new List<GameObject>();
		foreach (Cell cell in this.Cells)
		{
			if (cell == null || (!IsLockedKeyhole(cell) && (!cell.Occupied || cell.Occupant == obj)))
				continue;
			this.m_redHighlights.Add(Globals.CreateFromPrefabAt("Highlight_Red1x1", new Vector3(cell.X, cell.Y, 0f)));
		}
	}

	public void UnhighlightAnyRedCells()
	{
		if (this.m_redHighlights == null)
			return;
		foreach (GameObject highlight in this.m_redHighlights)
			UnityEngine.Object.Destroy(highlight);
		this.m_redHighlights = null;
	}

	public override bool Equals(object obj)
	{
		MetaCell other = obj as MetaCell;
		return other != null && other.m_xIndex == this.m_xIndex && other.m_yIndex == this.m_yIndex && other.m_widthInCells == this.m_widthInCells && other.m_heightInCells == this.m_heightInCells;
	}

	public override int GetHashCode()
	{
		return ((this.m_xIndex * 397 + this.m_yIndex) * 397 + this.m_widthInCells) * 397 + this.m_heightInCells;
	}

	public override string ToString()
	{
		return "MetaCell [" + this.m_xIndex + ", " + this.m_yIndex + "] " + this.m_widthInCells + "x" + this.m_heightInCells;
	}
}
