using System;
using System.Collections.Generic;
using UnityEngine;

// One square of the board: its place in the grid, its neighbours, what stands on it, whether it is dead, and keyholes.
public class Cell : MonoBehaviour
{
	public static float k_pointMultiplierForHealingDeadTileByPullingObjectFromIt = 1f;

	public Cell m_left;
	public Cell m_right;
	public Cell m_up;
	public Cell m_down;

	public bool IsOutterRingCell;
	public bool IsKeyhole;
	public bool IsUnlocked;
	public FogGroupID KeyedFogGroupId;
	public MatchObjectDefinition KeyObjectDefinition;
	public Component_KeyObject KeyObjectSilhoutte;

	private Board m_board;
	private DrawnObject m_occupant;
	private List<DrawnObject> m_offGridMatchObjects = new List<DrawnObject>();
	private GameObject m_pendingKeyholeParticles;

	// Which sides border no cell (and so get a wall), and which corners get a tuft.
	public bool WallLeft, WallRight, WallUp, WallDown;

	public int XIndex { get; private set; }
	public int YIndex { get; private set; }
	public Vector2 Center { get { return Board.MapGridToWorld((float)this.XIndex + 0.5f, (float)this.YIndex + 0.5f); } }
	public float X { get { return this.Center.x; } }
	public float Y { get { return this.Center.y; } }
	public Renderer Renderer { get { return GetComponent<Renderer>(); } }

	public Component_FilledWithDeath DeathComponent
	{
		get
		{
			Component_FilledWithDeath death = GetComponent<Component_FilledWithDeath>();
			return (death != null && death.enabled) ? death : null;
		}
	}
	public bool Dead { get { return this.DeathComponent != null; } }
	public bool Occupied { get { return this.m_occupant != null; } }
	public bool EmptyAndAlive { get { return !this.Occupied && !this.Dead; } }

	public DrawnObject Occupant
	{
		get { return this.m_occupant; }
		set
		{
			this.m_occupant = value;
			if (this.m_board == null)
				return;
			this.m_board.EmptyCells.Remove(this);
			this.m_board.EmptyLivingCells.Remove(this);
			if (value == null)
			{
				this.m_board.EmptyCells.Add(this);
				if (!this.Dead)
					this.m_board.EmptyLivingCells.Add(this);
			}
		}
	}

	public void Initialize(Board board, int xIndex, int yIndex)
	{
		this.m_board = board;
		this.XIndex = xIndex;
		this.YIndex = yIndex;
		base.name = "Cell_" + xIndex + "_" + yIndex;
		base.transform.position = new Vector3(this.X, this.Y, 0f);
	}

	public void InitWallsAndTufts()
	{
		this.WallLeft = this.m_left == null;
		this.WallRight = this.m_right == null;
		this.WallUp = this.m_up == null;
		this.WallDown = this.m_down == null;
	}

	public bool ContainsPoint(Vector3 point)
	{
		Vector2 grid = Board.MapWorldToGrid(new Vector2(point.x, point.y));
		return Mathf.FloorToInt(grid.x) == this.XIndex && Mathf.FloorToInt(grid.y) == this.YIndex;
	}

	public void ClearOffGridMatchObjects()
	{
		this.m_offGridMatchObjects.Clear();
	}

	public void AddOffGridMatchObject(DrawnObject obj)
	{
		this.m_offGridMatchObjects.Add(obj);
	}

	public List<DrawnObject> OffGridMatchObjects { get { return this.m_offGridMatchObjects; } }

	public void MakeDead(int deadLevel)
	{
		if (this.Dead)
			return;
		this.m_board.AddDeathComponentToCell(this).InitDeadLevel(deadLevel, base.gameObject, true);
		if (this.m_occupant != null)
			this.m_occupant.TryAddDeathComponents();
	}

	public void TryInstantHeal()
	{
		if (this.Dead)
			this.DeathComponent.InstantHeal();
	}

	public bool TryInfiniteHealNeighbors()
	{
		bool healed = false;
		foreach (Cell neighbor in new Cell[] { this.m_left, this.m_right, this.m_up, this.m_down })
		{
			if (neighbor != null && neighbor.Dead)
			{
				neighbor.DeathComponent.InstantHeal();
				healed = true;
			}
		}
		return healed;
	}

	// Called by the death component as it leaves this cell: the land lives again.
	public void Revived(Component_FilledWithDeath death)
	{
		this.m_board.DeadCells.Remove(this);
		if (this.m_board.OutterRingDeadCells != null)
			this.m_board.OutterRingDeadCells.Remove(this);
		if (!this.m_board.LivingCells.Contains(this))
			this.m_board.LivingCells.Add(this);
		if (!this.Occupied && !this.m_board.EmptyLivingCells.Contains(this))
			this.m_board.EmptyLivingCells.Add(this);
		if (this.m_occupant != null)
			this.m_occupant.TryRemoveDeathComponents();
		foreach (DrawnObject offGrid in DrawnObject.GetAllDrawnObjects()) // what stands off the grid on this land lives again too
		{
			if (offGrid.Dead && !offGrid.RequiresCellPlacement && this.m_board.GetCell(offGrid.X, offGrid.Y) == this)
				offGrid.TryRemoveDeathComponents();
		}
		foreach (Cell neighbor in new Cell[] { this.m_left, this.m_right, this.m_up, this.m_down })
		{
			if (neighbor != null && neighbor.Occupied)
				neighbor.Occupant.NeighborCellJustRevived(this);
		}
		GoalManager.HealLandCell();
		if (this.m_board.DeadCells.Count == 0)
			GoalManager.AllLandHealed();
	}

	public void TryRemovePendingKeyholeParticles()
	{
		if (this.m_pendingKeyholeParticles != null)
		{
			UnityEngine.Object.Destroy(this.m_pendingKeyholeParticles);
			this.m_pendingKeyholeParticles = null;
		}
	}

	public SaveData_Cell GetSaveDataObject()
	{
		SaveData_Cell data = new SaveData_Cell();
		data.m_xIndex = this.XIndex;
		data.m_yIndex = this.YIndex;
		data.m_exists_deathComponent = this.Dead;
		if (this.Dead)
			data.m_deathSaveData = this.DeathComponent.GetSaveDataObject();
		data.m_isKeyhole = this.IsKeyhole;
		data.m_isUnlocked = this.IsUnlocked;
		data.m_keyedFogGroupIdName = this.KeyedFogGroupId.ToString();
		data.m_keyObjectPrefabName = (this.KeyObjectDefinition != null) ? this.KeyObjectDefinition.PrefabName : null;
		return data;
	}

	public void InitFromLoadedData(SaveData_Cell data)
	{
		if (data.m_exists_deathComponent && !this.Dead)
			this.m_board.AddDeathComponentToCell(this).InitFromSave(data.m_deathSaveData, base.gameObject);
		this.IsKeyhole = data.m_isKeyhole;
		this.IsUnlocked = data.m_isUnlocked;
		if (this.IsKeyhole)
		{
			this.KeyedFogGroupId = Globals.GetEnumValue<FogGroupID>(data.m_keyedFogGroupIdName);
			if (!string.IsNullOrEmpty(data.m_keyObjectPrefabName) && MatchObjectDefinition.Definitions.ContainsKey(data.m_keyObjectPrefabName))
				this.KeyObjectDefinition = MatchObjectDefinition.Definitions[data.m_keyObjectPrefabName];
		}
	}

	public override string ToString()
	{
		return "Cell [" + this.XIndex + ", " + this.YIndex + "]";
	}
}
