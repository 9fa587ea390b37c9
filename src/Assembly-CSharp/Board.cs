/*
 * Builds and owns a level's cell grid. LoadNewBoard reads the map's fog, ground, death and entity
 * layers in a fixed order, lays saved state over them when a save is loaded, then links
 * neighbours, collects the outer ring and places the camera. Cells are held in the m_cells array
 * and mirrored in membership lists (all, living, empty, empty-living, dead), which CreateCell and
 * AddDeathComponentToCell keep in step. A fixed 2x2 linear map converts between grid and world
 * coordinates, and SetUpGridCoordinateSystem must run before any conversion. The remaining methods
 * answer spatial queries about cells and multi-cell MetaCells, usually by searching outward in
 * square rings, and also report land health and build save data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;
using System.Linq;

public class Board : Singleton<Board>
{
	/// <summary>
	/// A, B, C and D form the grid-to-world matrix [A B; C D] used by MapGridToWorld. They are
	/// static, so every conversion shares them, and they are zero until SetUpGridCoordinateSystem
	/// assigns them.
	/// </summary>
	private static float A;
	private static float B;
	private static float C;
	private static float D;
	/// <summary>
	/// Determinant of the matrix, cached so MapWorldToGrid can divide by it. It is zero until set
	/// up, so any conversion made before SetUpGridCoordinateSystem divides by zero.
	/// </summary>
	private static float AD_minus_BC;
	public int m_widthInCells;
	public int m_heightInCells;
	/// <summary>
	/// Starts at width*height in LoadNewBoard and drops by one for each null ground tile that
	/// LoadCellFromMapData processes. PlayObjectAppearAnimsOnLoad compares it against 150.
	/// </summary>
	private int m_totalCellCount;
	public Bounds m_bounds;
	public Bounds m_boundsWideForOffGridObjects;
	private Level m_ownerLevel;
	private const int k_NO_TILE = 0;
	/// <summary>
	/// Indexed [x][y], with x in 0..m_widthInCells-1 and y in 0..m_heightInCells-1. A null entry
	/// means no ground cell exists at that square, either because the map has no ground tile there
	/// or because the square was fogged when the board loaded.
	/// </summary>
	public Cell[][] m_cells;
	/// <summary>
	/// The four lists below mirror m_cells by state. CreateCell adds a new cell to Empty,
	/// EmptyLiving, Living and All, and AddDeathComponentToCell moves a cell from the living lists
	/// to DeadCells.
	/// </summary>
	public List<Cell> LivingCells = new List<Cell>();
	public List<Cell> EmptyCells = new List<Cell>();
	public List<Cell> EmptyLivingCells = new List<Cell>();
	public List<Cell> DeadCells = new List<Cell>();
	public List<Cell> AllCells = new List<Cell>();
	public List<string> LevelEggPrefabNames = new List<string>();
	public FogMap m_fogMap;
	public MapData m_mapData;
	public List<Cell> OutterRingCells;
	public List<Cell> OutterRingDeadCells;
	private bool m_cameraLocationFoundInMapFile;
	private static GameObject m_InWorldUIRoot;
	/// <summary>
	/// Per-square mask filled by SurveySavedCells. Layer loads that skip saved squares consult it,
	/// so squares restored from the save are not loaded a second time from the map.
	/// </summary>
	private bool[][] CellsThatHadSaveDataWithLastLoad;
	private int _initialHealedCellCount;
	public const float k_zForLevelParticles = -5f;
	private const float k_spreadFactor = 1f;
	private const float _A_Iso = 1.202107f;
	private const float _B_Iso = -0.49975f;
	private const float _C_Iso = 0.261094f;
	private const float _D_Iso = 0.60745f;
	public static int k_tilesLeftAtWhichToAddLevelDyingVFX = -1;
	/// <summary>
	/// Must run before MapGridToWorld or MapWorldToGrid; LoadNewBoard calls it before LockInBounds,
	/// which is the first conversion. With these values the determinant is 1.202107*0.60745 -
	/// (-0.49975*0.261094) ≈ 0.7302 + 0.1305 ≈ 0.8607.
	/// </summary>
	public void SetUpGridCoordinateSystem()
	{
		A = _A_Iso;
		B = _B_Iso;
		C = _C_Iso;
		D = _D_Iso;
		AD_minus_BC = A * D - B * C;
	}
	public static bool LoadedFromSave
	{
		get
		{
			return SaveData_Level.CurrentLoadedData != null;
		}
	}
	public float CenterX
	{
		get
		{
			return this.m_bounds.center.x;
		}
	}
	public float CenterY
	{
		get
		{
			return this.m_bounds.center.y;
		}
	}
	public static Vector3 CentralParticleLocator
	{
		get
		{
			// Board centre in world space, at z = -5, the same value as k_zForLevelParticles.
			return new Vector3(Singleton<Board>.Instance.CenterX, Singleton<Board>.Instance.CenterY, -5f);
		}
	}
	public bool HasDeadCells
	{
		get
		{
			return this.DeadCells.Count > 0;
		}
	}
	/// <summary>
	/// True once five or fewer empty living cells remain. The harvest check below uses a stricter
	/// threshold of three.
	/// </summary>
	public bool BoardTooFullForBeingToMakeNewObjects
	{
		get
		{
			return this.EmptyLivingCells.Count <= 5;
		}
	}
	public bool BoardTooFullForBeingToHarvest
	{
		get
		{
			return this.EmptyLivingCells.Count <= 3;
		}
	}
	public bool PlayObjectAppearAnimsOnLoad
	{
		get
		{
			return this.m_totalCellCount <= 150;
		}
	}
	/// <summary>
	/// Looked up from the board's children on first use, then cached in a static field for every
	/// later call.
	/// </summary>
	public static GameObject InWorldUIRoot
	{
		get
		{
			if (Board.m_InWorldUIRoot == null)
			{
				Board.m_InWorldUIRoot = Singleton<Board>.Instance.GetComponentInChildren<UIPanel>().gameObject;
				if (Board.m_InWorldUIRoot == null)
				{
					GuiManager.ErrorMessage("Could not find a game object on the Board instance that has a UI Panel for drawing in-world UI.");
				}
			}
			return Board.m_InWorldUIRoot;
		}
	}
	/// <summary>
	/// The key includes the current living-cell count, so TryRemoveLevelDyingVFX matches an entry
	/// added by TryAddLevelDyingVFX only if the count is the same at both calls.
	/// </summary>
	private string LevelDyingParticleKey
	{
		get
		{
			return "levelDyingParticles" + this.LivingCells.Count;
		}
	}
	/// <summary>
	/// Allocates a jagged array of m_widthInCells columns, each holding m_heightInCells null slots.
	/// Cells are filled in later by CreateCell.
	/// </summary>
	private void InitCellArray()
	{
		this.m_cells = new Cell[this.m_widthInCells][];
		for (int i = 0; i < this.m_widthInCells; i++)
		{
			this.m_cells[i] = new Cell[this.m_heightInCells];
		}
	}
	/// <summary>
	/// The mask is always allocated at full board size, even without a save, because
	/// LoadBoardLayerFromData and FogMap index into it. Saved entries whose coordinates fall
	/// outside the current board are ignored.
	/// </summary>
	private void SurveySavedCells()
	{
		this.CellsThatHadSaveDataWithLastLoad = new bool[this.m_widthInCells][];
		for (int i = 0; i < this.m_widthInCells; i++)
		{
			this.CellsThatHadSaveDataWithLastLoad[i] = new bool[this.m_heightInCells];
		}
		if (SaveData_Level.CurrentLoadedData == null)
		{
			return;
		}
		foreach (SaveData_Cell current in SaveData_Level.CurrentLoadedData.m_boardData.m_cellsData)
		{
			if (this.InBounds(current.m_xIndex, current.m_yIndex, false))
			{
				this.CellsThatHadSaveDataWithLastLoad[current.m_xIndex][current.m_yIndex] = true;
			}
		}
	}
	/// <summary>
	/// The order of steps matters. Dimensions and the cell array come first. The fog map needs the
	/// saved-cell mask. Ground cells must exist before bounds are computed or death and entities
	/// are attached. Save data is applied before the map's death and entity layers, and those
	/// layers skip any square the save already covered.
	/// </summary>
	public void LoadNewBoard(Level levelOwner, MapData mapData)
	{
		this.m_ownerLevel = levelOwner;
		this.m_mapData = mapData;
		this.m_widthInCells = this.m_mapData.m_widthInCells;
		this.m_heightInCells = this.m_mapData.m_heightInCells;
		this.m_totalCellCount = this.m_widthInCells * this.m_heightInCells;
		this.InitCellArray();
		this.SetUpGridCoordinateSystem();
		this.SurveySavedCells();
		this.m_fogMap = new FogMap(this.m_mapData.Fog, this.m_mapData.Ground, levelOwner, this.CellsThatHadSaveDataWithLastLoad);
		this.m_fogMap.FinishInitialization();
		this.LoadBoardLayerFromData(MapTileLayerID.Ground, false);
		this.LockInBounds();
		CameraManager.Instance.bounds = this.m_bounds;
		if (Board.LoadedFromSave)
		{
			this.LoadFromSave_DeathLayer();
		}
		// Any cell reporting a locked keyhole is removed from the empty lists, so random placement
		// and the board-fullness checks do not offer it.
		using (List<Cell>.Enumerator enumerator = this.AllCells.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Cell current = enumerator.Current;
				if (current.IsKeyhole && !current.IsUnlocked)
				{
					this.EmptyCells.Remove(current);
					this.EmptyLivingCells.Remove(current);
				}
			}
		}
		this.LoadBoardLayerFromData(MapTileLayerID.Death, true);
		this.GatherEggDataFromMapEntitiesLayer();
		if (Board.LoadedFromSave)
		{
			this.LoadFromSave_EntitiesLayer();
		}
		this.LoadBoardLayerFromData(MapTileLayerID.Entities, true);
		this.m_fogMap.SetVisibilityOfFogUI();
		this.FinishBoardCreation();
		// Captured after the whole board is built, so GetInitialHealedCellCount gives the healed
		// count as it stood at load time.
		this._initialHealedCellCount = this.GetHealedCellCount();
	}
	private void DEBUG_DumpKeyholeState()
	{
		try
		{
			for (int i = 0; i < this.m_cells.Length; i++)
			{
				for (int j = 0; j < this.m_cells[i].Length; j++)
				{
					Cell cell = this.m_cells[i][j];
					if (!(cell == null))
					{
						if (cell.IsKeyhole && !cell.IsUnlocked && cell.KeyObjectSilhoutte == null)
						{
							Globals.RecordException("A locked keyhole was loaded with no object as silhouette.", cell + ((cell.KeyObjectDefinition != null) ? cell.KeyObjectDefinition.PrefabName : null), null);
						}
					}
				}
			}
		}
		catch (Exception ex)
		{
			Globals.RecordException(ex);
		}
	}
	/// <summary>
	/// Loads one square when its fog clears. It calls the per-cell loader directly, which skips the
	/// fog check, then relinks the square and its four neighbours so their neighbour references and
	/// walls see the new cell.
	/// </summary>
	public void LoadCellDuringGameplay_Unfogged(int x, int y)
	{
		this.LoadCellFromMapData(x, y, MapTileLayerID.Ground);
		this.LoadCellFromMapData(x, y, MapTileLayerID.Death);
		this.LoadCellFromMapData(x, y, MapTileLayerID.Entities);
		this.SetCellDirectionalLinks_PlusNeighbors(x, y);
		ObjectAnim.PlayCellAppears(x, y);
	}
	/// <summary>
	/// Returns the squares, other than the anchor, that a multi-tile entity anchored at (x, y) will
	/// cover. A 2x2 object at (4,7) yields (4,7),(4,8),(5,7),(5,8); removing index 0 drops the
	/// anchor and leaves three. Returns null when there is no entity tile, the object covers one
	/// tile or needs no cell placement, or its footprint runs off the board.
	/// </summary>
	public List<IntCoordinate2D> Fog_PreLoadCellEntity_GetDependentCellCoords(int x, int y)
	{
		TiledTile tiledTile = this.m_mapData.Layers[MapTileLayerID.Entities][x][y];
		if (tiledTile == null)
		{
			return null;
		}
		// The dictionary indexer throws KeyNotFoundException if the tile's prefab name has no
		// definition.
		MatchObjectDefinition matchObjectDefinition = MatchObjectDefinition.Definitions[tiledTile.PrefabName];
		if (!matchObjectDefinition.RequiresCellPlacement || matchObjectDefinition.AreaInTiles <= 1)
		{
			return null;
		}
		List<IntCoordinate2D> list = new List<IntCoordinate2D>();
		for (int i = 0; i < matchObjectDefinition.WidthInTiles; i++)
		{
			for (int j = 0; j < matchObjectDefinition.HeightInTiles; j++)
			{
				if (!this.InBounds(x + i, y + j, false))
				{
					GuiManager.ErrorMessage(string.Concat(new object[]
					{
						"It appears that a multitile object is extending beyond the board. Obj: ",
						matchObjectDefinition.PrefabName,
						", at (",
						x,
						", ",
						y,
						")"
					}));
					return null;
				}
				list.Add(new IntCoordinate2D(x + i, y + j));
			}
		}
		list.RemoveAt(0);
		return list;
	}
	/// <summary>
	/// Runs after all layers are loaded. Outer-ring detection relies on the final set of non-null
	/// cells and on each cell's Dead state.
	/// </summary>
	public void FinishBoardCreation()
	{
		this.SetAllCellDirectionalLinks();
		this.InitOutterRingDeadCells();
		this.SetCameraPositionIfNecessary();
	}
	private void LogTotalDeadTilePoints()
	{
		int num = 0;
		foreach (Cell current in this.DeadCells)
		{
			num += current.DeathComponent.DeadLevel.HP;
		}
		UnityEngine.Debug.Log("Death Count: " + num);
	}
	private void SetCameraPositionIfNecessary()
	{
		if (Board.LoadedFromSave)
		{
			return;
		}
		// Saved games keep their own camera, so nothing is changed. Otherwise the level's start
		// camera values take priority: x and y set the centre and z sets the zoom. On 4:3 screens
		// a positive override replaces the zoom; if there is none, the zoom is scaled, for example
		// z = 2 becomes 2.534.
		if (this.m_ownerLevel.Data.HasStartCameraVars)
		{
			CameraManager.Instance.CenterAt(this.m_ownerLevel.Data.StartCameraVars.x, this.m_ownerLevel.Data.StartCameraVars.y);
			float num = this.m_ownerLevel.Data.StartCameraVars.z;
			if (GuiManager.Aspect4x3)
			{
				if (this.m_ownerLevel.Data.StartZoom4x3Override > 0f)
				{
					num = this.m_ownerLevel.Data.StartZoom4x3Override;
				}
				else
				{
					num *= 1.267f;
				}
			}
			CameraManager.Instance.Zoom = num;
		}
		else if (!this.m_cameraLocationFoundInMapFile)
		{
			Vector2 vector = Board.MapGridToWorld(0f, 0f);
			CameraManager.Instance.CenterAt(this.CenterX + vector.x, this.CenterY + vector.y);
		}
	}
	/// <summary>
	/// Finds the axis-aligned world box around the grid's parallelogram. With A &gt; 0 and B &lt;
	/// 0, world x is smallest at grid (0,h) and largest at (w,0). With C, D &gt; 0, world y is
	/// smallest at (0,0) and largest at (w,h). The z size of 999999 keeps depth from excluding
	/// anything in Contains.
	/// </summary>
	private void LockInBounds()
	{
		float num;
		float num2;
		{
			Vector2 vector = Board.MapGridToWorld(0f, (float)this.m_heightInCells);
			num = vector.x;
		}
		{
			Vector2 vector2 = Board.MapGridToWorld((float)this.m_widthInCells, (float)this.m_heightInCells);
			num2 = vector2.y;
		}
		float num3;
		{
			Vector2 vector3 = Board.MapGridToWorld((float)this.m_widthInCells, 0f);
			num3 = vector3.x;
		}
		float num4;
		{
			Vector2 vector4 = Board.MapGridToWorld(0f, 0f);
			num4 = vector4.y;
		}
		float num5 = num3 - num;
		float num6 = num2 - num4;
		this.m_bounds = new Bounds(new Vector3(num + num5 / 2f, num4 + num6 / 2f, 0f), new Vector3(num5, num6, 999999f));
		// The wide bounds repeat the same corner calculation with a margin of 3 grid cells on
		// every side. They are used to keep off-grid objects near the board.
		int num7 = 3;
		{
			Vector2 vector5 = Board.MapGridToWorld((float)(-(float)num7), (float)(this.m_heightInCells + num7));
			num = vector5.x;
		}
		{
			Vector2 vector6 = Board.MapGridToWorld((float)(this.m_widthInCells + num7), (float)(this.m_heightInCells + num7));
			num2 = vector6.y;
		}
		{
			Vector2 vector7 = Board.MapGridToWorld((float)(this.m_widthInCells + num7), (float)(-(float)num7));
			num3 = vector7.x;
		}
		num4 = Board.MapGridToWorld((float)(-(float)num7), (float)(-(float)num7)).y;
		num5 = num3 - num;
		num6 = num2 - num4;
		this.m_boundsWideForOffGridObjects = new Bounds(new Vector3(num + num5 / 2f, num4 + num6 / 2f, 0f), new Vector3(num5, num6, 999999f));
	}
	/// <summary>
	/// When skipCellsAlreadyLoadedFromSave is set, squares restored from the save are passed over.
	/// Only squares the fog map reports as clear are loaded; fogged squares load later through
	/// LoadCellDuringGameplay_Unfogged.
	/// </summary>
	private void LoadBoardLayerFromData(MapTileLayerID layerID, bool skipCellsAlreadyLoadedFromSave)
	{
		TiledTile[][] array = this.m_mapData.Layers[layerID];
		for (int i = 0; i < this.m_mapData.m_widthInCells; i++)
		{
			for (int j = 0; j < this.m_mapData.m_heightInCells; j++)
			{
				if (!skipCellsAlreadyLoadedFromSave || !this.CellsThatHadSaveDataWithLastLoad[i][j])
				{
					if (this.Fog_ShouldLoadCell(layerID, i, j))
					{
						this.LoadCellFromMapData(array[i][j], i, j, layerID);
					}
				}
			}
		}
	}
	/// <summary>
	/// Overlays another map's layer onto the existing board using the same fog rule but without the
	/// saved-cell skip. It iterates over the given map's dimensions, so that map must not be larger
	/// than the board.
	/// </summary>
	public void AdditivelyAddBoardLayerFromData(MapTileLayerID layerID, MapData mapData)
	{
		TiledTile[][] array = mapData.Layers[layerID];
		for (int i = 0; i < mapData.m_widthInCells; i++)
		{
			for (int j = 0; j < mapData.m_heightInCells; j++)
			{
				if (this.Fog_ShouldLoadCell(layerID, i, j))
				{
					this.LoadCellFromMapData(array[i][j], i, j, layerID);
				}
			}
		}
	}
	/// <summary>
	/// Builds LevelEggPrefabNames from every entity tile, including fogged ones. A prefab counts
	/// only when its definition is marked IsEgg and its categories include Eggs. Tiles with an
	/// empty prefab name are reported, and unknown prefab names are skipped without an error.
	/// </summary>
	private void GatherEggDataFromMapEntitiesLayer()
	{
		TiledTile[][] array = this.m_mapData.Layers[MapTileLayerID.Entities];
		TiledTile tiledTile = null;
		for (int i = 0; i < this.m_mapData.m_widthInCells; i++)
		{
			for (int j = 0; j < this.m_mapData.m_heightInCells; j++)
			{
				tiledTile = this.m_mapData.Layers[MapTileLayerID.Entities][i][j];
				if (tiledTile != null)
				{
					if (string.IsNullOrEmpty(tiledTile.PrefabName))
					{
						if (tiledTile.IsStartingCameraLocation)
						{
							GuiManager.ErrorMessage("Found Starting Camera location on Entities Layer instead of Dead Layer.");
						}
						else
						{
							GuiManager.ErrorMessage("In GatherEggDataFromMapEntitiesLayer() found Entity Tile with null prefab. ID: " + tiledTile.ID);
						}
					}
					else
					{
						MatchObjectDefinition matchObjectDefinition;
						bool flag = MatchObjectDefinition.Definitions.TryGetValue(tiledTile.PrefabName, out matchObjectDefinition);
						if (flag)
						{
							if (matchObjectDefinition.Categories == null && matchObjectDefinition.IsEgg)
							{
								GuiManager.ErrorMessage("Map has prefab ID in a tile which has a null categories list, but are marked as IsEgg in data so they are expected to have a category: " + tiledTile.PrefabName);
							}
							else if (matchObjectDefinition.IsEgg && matchObjectDefinition.Categories.Contains(CategoryID.Eggs))
							{
								this.CatalogLevelEgg(tiledTile.PrefabName);
							}
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Keeps each egg prefab name at most once, however many tiles use it.
	/// </summary>
	private void CatalogLevelEgg(string prefabNameOfEgg)
	{
		if (this.LevelEggPrefabNames.Contains(prefabNameOfEgg))
		{
			return;
		}
		this.LevelEggPrefabNames.Add(prefabNameOfEgg);
	}
	/// <summary>
	/// Tiles on the Fog layer itself always load. Every other layer loads only where the fog map is
	/// clear.
	/// </summary>
	private bool Fog_ShouldLoadCell(MapTileLayerID currentLayerID, int xCellIndex, int yCellIndex)
	{
		return currentLayerID == MapTileLayerID.Fog || this.m_fogMap.IsClearAt(xCellIndex, yCellIndex);
	}
	private void LoadCellFromMapData(int xCellIndex, int yCellIndex, MapTileLayerID layerID)
	{
		TiledTile tile = this.m_mapData.Layers[layerID][xCellIndex][yCellIndex];
		this.LoadCellFromMapData(tile, xCellIndex, yCellIndex, layerID);
	}
	/// <summary>
	/// A null tile means nothing to load. On the ground layer it also lowers m_totalCellCount,
	/// since that square will hold no cell.
	/// </summary>
	private void LoadCellFromMapData(TiledTile tile, int xCellIndex, int yCellIndex, MapTileLayerID layerID)
	{
		if (tile == null)
		{
			if (layerID == MapTileLayerID.Ground)
			{
				this.m_totalCellCount--;
			}
			return;
		}
		if (layerID == MapTileLayerID.Ground)
		{
			this.LoadCellFromMapData_Ground(tile, xCellIndex, yCellIndex);
		}
		else if (layerID == MapTileLayerID.Death)
		{
			this.LoadCellFromMapData_Death(tile, xCellIndex, yCellIndex);
		}
		else if (layerID == MapTileLayerID.Entities)
		{
			this.LoadCellFromMapData_Entities(tile, xCellIndex, yCellIndex);
		}
		else
		{
			GuiManager.ErrorMessage("Trying to load a tile in Board.cs from an unhandled Map Layer: " + layerID);
		}
		// Non-ground data needs a ground cell underneath it. A tile that only marks the starting
		// camera location is exempt from the error, because it places no content.
		if (layerID != MapTileLayerID.Ground && layerID != MapTileLayerID.Fog && this.m_cells[xCellIndex][yCellIndex] == null)
		{
			if (!tile.IsStartingCameraLocation)
			{
				GuiManager.ErrorMessage(string.Concat(new object[]
				{
					"Trying to load ",
					layerID,
					" cell layer data in a square that has no ground tile (and thus a null cell). Index: (",
					xCellIndex,
					", ",
					yCellIndex,
					")"
				}));
			}
		}
	}
	private void LoadCellFromMapData_Ground(TiledTile tile, int xCellIndex, int yCellIndex)
	{
		this.CreateCell(tile, xCellIndex, yCellIndex);
	}
	private void LoadCellFromMapData_Death(TiledTile tile, int xCellIndex, int yCellIndex)
	{
		Cell cell = this.m_cells[xCellIndex][yCellIndex];
		// A camera-start tile on the death layer centres the camera on that square and sets
		// m_cameraLocationFoundInMapFile, which prevents SetCameraPositionIfNecessary from falling
		// back to the board centre. Any other tile kills the cell at the tile's dead level.
		if (tile.IsStartingCameraLocation)
		{
			Vector2 vector = Board.MapGridToWorld((float)xCellIndex, (float)yCellIndex);
			CameraManager.Instance.CenterAt(vector.x, vector.y);
			this.m_cameraLocationFoundInMapFile = true;
		}
		else
		{
			Component_FilledWithDeath component_FilledWithDeath = this.AddDeathComponentToCell(cell);
			component_FilledWithDeath.InitDeadLevel(tile.DeadLevelValue, cell.gameObject, true);
		}
	}
	private void LoadCellFromMapData_Entities(TiledTile entityTile, int xCellIndex, int yCellIndex)
	{
		try
		{
			if (entityTile.PrefabName == null || entityTile.PrefabName == string.Empty)
			{
				GuiManager.ErrorMessage("Level " + this.m_ownerLevel.ID + " has entity with null prefab. Tile GID: " + entityTile.ID);
			}
			else
			{
				MatchObjectDefinition matchObjectDefinition = MatchObjectDefinition.Definitions[entityTile.PrefabName];
				DrawnObject drawnObject = null;
				// For levels that have been completed before, an object with a win proxy is
				// replaced by the proxy's definition before anything is created.
				if (this.m_ownerLevel.Data.EverCompleted && matchObjectDefinition.WinProxyPrefab != null)
				{
					matchObjectDefinition = MatchObjectDefinition.Definitions[matchObjectDefinition.WinProxyPrefab.name];
				}
				// The timing branch creates the object directly and does not perform the keyhole
				// check done in the other branch.
				if (DEBUG.PrintObjectCreationTimes)
				{
					Stopwatch stopwatch = new Stopwatch();
					stopwatch.Start();
					MetaCell metaCell = new MetaCell(xCellIndex, yCellIndex, matchObjectDefinition.WidthInTiles, matchObjectDefinition.HeightInTiles);
					drawnObject = matchObjectDefinition.CreateInMetaCell(metaCell, true, true);
					stopwatch.Stop();
					Globals.LogUnityMessage(string.Concat(new object[]
					{
						stopwatch.ElapsedMilliseconds,
						" to create [",
						matchObjectDefinition.EnglishName,
						"]"
					}));
				}
				else
				{
					MetaCell metaCell2 = new MetaCell(xCellIndex, yCellIndex, matchObjectDefinition.WidthInTiles, matchObjectDefinition.HeightInTiles);
					Cell anchor = metaCell2.Anchor;
					// If the Keyholes layer has a tile at the object's anchor, the square becomes
					// a keyhole keyed to that tile's fog group, and no object is created there.
					TiledTile tiledTile = this.m_mapData.Keyholes[anchor.XIndex][anchor.YIndex];
					if (tiledTile != null)
					{
						BrataRen.MergeDragons.CloudDungeon.MakeCellKeyhole(metaCell2, tiledTile.FogGroup, matchObjectDefinition);
					}
					else
					{
						drawnObject = matchObjectDefinition.CreateInMetaCell(metaCell2, true, true);
					}
				}
				// Objects are created with MakeImmuneToDeathOnCreation passed as true through
				// CreateInMetaCell's arguments; the flag is cleared once placement is done.
				if (drawnObject != null)
				{
					drawnObject.MakeImmuneToDeathOnCreation = false;
				}
			}
		}
		catch (Exception exception)
		{
			GuiManager.ErrorMessage(exception, string.Concat(new object[]
			{
				"Error loading cell Entity (tile GID: ",
				entityTile.ID,
				") from XML in level: ",
				this.m_ownerLevel.ID
			}));
		}
	}
	/// <summary>
	/// Moves the cell from LivingCells and EmptyLivingCells into DeadCells. EmptyCells is left
	/// unchanged, because it tracks occupancy rather than life. An outer-ring cell is also added to
	/// OutterRingDeadCells, unless it is already there.
	/// </summary>
	public Component_FilledWithDeath AddDeathComponentToCell(Cell cell)
	{
		Component_FilledWithDeath result = cell.gameObject.AddComponent<Component_FilledWithDeath>();
		this.DeadCells.Add(cell);
		if (cell.IsOutterRingCell && !this.OutterRingDeadCells.Contains(cell))
		{
			this.OutterRingDeadCells.Add(cell);
		}
		this.EmptyLivingCells.Remove(cell);
		this.LivingCells.Remove(cell);
		return result;
	}
	/// <summary>
	/// The ground tile's prefab is instantiated as the cell. The new cell starts in all four
	/// membership lists, as empty and alive.
	/// </summary>
	private void CreateCell(TiledTile tile, int xCellIndex, int yCellIndex)
	{
		GameObject gameObject = null;
		gameObject = Globals.CreateFromPrefab(tile.PrefabName);
		Cell component = gameObject.GetComponent<Cell>();
		component.Initialize(this, xCellIndex, yCellIndex);
		this.m_cells[xCellIndex][yCellIndex] = component;
		this.EmptyCells.Add(component);
		this.EmptyLivingCells.Add(component);
		this.LivingCells.Add(component);
		this.AllCells.Add(component);
	}
	public void SetAllCellDirectionalLinks()
	{
		for (int i = 0; i < this.m_widthInCells; i++)
		{
			for (int j = 0; j < this.m_heightInCells; j++)
			{
				this.SetCellDirectionalLinks(i, j);
			}
		}
	}
	/// <summary>
	/// Neighbour links may be set to null where the adjacent square has no cell. Links on the board
	/// edge are not assigned. Walls and tufts are rebuilt after linking because they depend on the
	/// neighbours.
	/// </summary>
	public void SetCellDirectionalLinks(int x, int y)
	{
		if (this.m_cells[x][y] == null)
		{
			return;
		}
		if (x > 0)
		{
			this.m_cells[x][y].m_left = this.m_cells[x - 1][y];
		}
		if (x < this.m_widthInCells - 1)
		{
			this.m_cells[x][y].m_right = this.m_cells[x + 1][y];
		}
		if (y != 0)
		{
			this.m_cells[x][y].m_down = this.m_cells[x][y - 1];
		}
		if (y < this.m_heightInCells - 1)
		{
			this.m_cells[x][y].m_up = this.m_cells[x][y + 1];
		}
		this.m_cells[x][y].InitWallsAndTufts();
	}
	public void SetCellDirectionalLinks_PlusNeighbors(int x, int y)
	{
		this.SetCellDirectionalLinks(x, y);
		if (this.InBounds(x + 1, y, true))
		{
			this.SetCellDirectionalLinks(x + 1, y);
			this.m_cells[x + 1][y].InitWallsAndTufts();
		}
		if (this.InBounds(x - 1, y, true))
		{
			this.SetCellDirectionalLinks(x - 1, y);
			this.m_cells[x - 1][y].InitWallsAndTufts();
		}
		if (this.InBounds(x, y + 1, true))
		{
			this.SetCellDirectionalLinks(x, y + 1);
			this.m_cells[x][y + 1].InitWallsAndTufts();
		}
		if (this.InBounds(x, y - 1, true))
		{
			this.SetCellDirectionalLinks(x, y - 1);
			this.m_cells[x][y - 1].InitWallsAndTufts();
		}
	}
	/// <summary>
	/// Runs after death has been loaded, so cells that died during loading are picked up here by
	/// reading their Dead state.
	/// </summary>
	private void InitOutterRingDeadCells()
	{
		this.OutterRingCells = this.GetOutterCellRing();
		this.OutterRingDeadCells = new List<Cell>();
		foreach (Cell current in this.OutterRingCells)
		{
			current.IsOutterRingCell = true;
			if (current.Dead)
			{
				this.OutterRingDeadCells.Add(current);
			}
		}
	}
	/// <summary>
	/// Out-of-range indices return null. An in-range square with no cell also returns null. The two
	/// flags only control whether an error message is raised for each case.
	/// </summary>
	public Cell GetCell(int boardX, int boardY, bool errorOnOutofBounds, bool errorOnInternalNull)
	{
		if (boardX >= this.m_widthInCells || boardY >= this.m_heightInCells || boardX < 0 || boardY < 0)
		{
			if (errorOnOutofBounds)
			{
				GuiManager.ErrorMessage(string.Concat(new object[]
				{
					"Trying to access Board Cell out of bounds: [",
					boardX,
					", ",
					boardY,
					"]   :("
				}));
			}
			return null;
		}
		if (this.m_cells[boardX][boardY] == null)
		{
			if (errorOnInternalNull)
			{
				GuiManager.ErrorMessage(string.Concat(new object[]
				{
					"Trying to access internal null Board Cell at: [",
					boardX,
					", ",
					boardY,
					"]   :("
				}));
			}
		}
		return this.m_cells[boardX][boardY];
	}
	/// <summary>
	/// Grid coordinates are floored rather than truncated, so a point at grid x = -0.3 gives index
	/// -1 and is treated as out of bounds instead of being placed in column 0.
	/// </summary>
	public Cell GetCell(float worldX, float worldY, bool errorOnOutofBounds, bool errorOnInternalNull)
	{
		Vector2 vector = Board.MapWorldToGrid(new Vector2(worldX, worldY));
		return this.GetCell(Mathf.FloorToInt(vector.x), Mathf.FloorToInt(vector.y), errorOnOutofBounds, errorOnInternalNull);
	}
	public Cell GetCell(float worldX, float worldY)
	{
		return this.GetCell(worldX, worldY, false, false);
	}
	/// <summary>
	/// Falls back to a linear scan over every cell for the one whose centre is nearest the point.
	/// As long as the board has at least one cell, some cell is always returned, even for points
	/// far off the board.
	/// </summary>
	public Cell GetCellNear(float nearWorldX, float nearWorldY)
	{
		Vector2 vector = Board.MapWorldToGrid(new Vector2(nearWorldX, nearWorldY));
		Cell cell = this.GetCell(Mathf.FloorToInt(vector.x), Mathf.FloorToInt(vector.y), false, false);
		if (cell)
		{
			return cell;
		}
		Vector2 point = new Vector2(nearWorldX, nearWorldY);
		Cell cell2 = null;
		float num = 3.40282347E+38f;
		for (int i = 0; i < this.m_cells.Length; i++)
		{
			for (int j = 0; j < this.m_cells[i].Length; j++)
			{
				cell2 = this.m_cells[i][j];
				if (!(cell2 == null))
				{
					float num2 = Vector2.Distance(point, cell2.Center);
					if (num2 < num)
					{
						num = num2;
						cell = cell2;
					}
				}
			}
		}
		if (cell == null)
		{
			GuiManager.ErrorMessage("Ended with a null cell in GetCellNear(), which should be impossible.");
		}
		return cell;
	}
	public Cell GetRandomEmptyCell()
	{
		if (this.EmptyCells.Count == 0)
		{
			return null;
		}
		return Globals.RandomElement<Cell>(this.EmptyCells);
	}
	public Cell GetRandomLivingCell(bool preferEmpty = false)
	{
		if (preferEmpty && this.EmptyLivingCells.Count > 0)
		{
			return Globals.RandomElement<Cell>(this.EmptyLivingCells);
		}
		return Globals.RandomElement<Cell>(this.LivingCells);
	}
	/// <summary>
	/// Picks integer grid coordinates in the ranges Globals.RandomInt(1, w-1) and
	/// Globals.RandomInt(1, h-1), then converts that grid-line intersection to world space. Cells
	/// are not checked.
	/// </summary>
	public Vector2 GetRandomPointOnInternalGridJoint()
	{
		int x = Globals.RandomInt(1, this.m_widthInCells - 1);
		int y = Globals.RandomInt(1, this.m_heightInCells - 1);
		return Board.MapGridToWorld((float)x, (float)y);
	}
	public Cell GetRandomEmptyLivingCell()
	{
		if (this.EmptyLivingCells.Count == 0)
		{
			return null;
		}
		return Globals.RandomElement<Cell>(this.EmptyLivingCells);
	}
	/// <summary>
	/// If no empty cell is found, the input position is returned unchanged. Otherwise the result is
	/// a random point inside the chosen cell's renderer bounds.
	/// </summary>
	public Vector2 GetEmptyWorldPointNear(Vector2 nearPosition, int searchCellRadius, CellProximitySearchTypeID searchType, bool allowDeadCells)
	{
		Cell emptyCellNear = this.GetEmptyCellNear(nearPosition, searchCellRadius, searchType, allowDeadCells);
		if (emptyCellNear == null)
		{
			return nearPosition;
		}
		return new Vector2(Globals.Random(emptyCellNear.Renderer.bounds.min.x, emptyCellNear.Renderer.bounds.max.x), Globals.Random(emptyCellNear.Renderer.bounds.min.y, emptyCellNear.Renderer.bounds.max.y));
	}
	/// <summary>
	/// Searches outward from the cell nearest the point, one square ring at a time, starting with
	/// the cell itself at radius 0. PreferCloser stops at the first ring with any empty cell that
	/// passes the dead-cell filter. IgnoreDist collects every such cell up to the radius. A random
	/// cell from the collected set is returned, or null if the set is empty.
	/// </summary>
	public Cell GetEmptyCellNear(Vector2 nearPosition, int searchCellRadius, CellProximitySearchTypeID searchType, bool allowDeadCells)
	{
		List<Cell> list = new List<Cell>();
		Cell cellNear = this.GetCellNear(nearPosition.x, nearPosition.y);
		if (searchCellRadius < 0)
		{
			searchCellRadius = this.MaxCellCountToEdgeOfBoardFrom(cellNear);
		}
		for (int i = 0; i <= searchCellRadius; i++)
		{
			List<Cell> cellRing = this.GetCellRing(cellNear, i);
			this.RemoveOccupiedCells(ref cellRing);
			if (!allowDeadCells)
			{
				this.RemoveDeadCells(ref cellRing);
			}
			if (cellRing.Count != 0)
			{
				if (searchType == CellProximitySearchTypeID.PreferCloser)
				{
					list = cellRing;
					break;
				}
				if (searchType != CellProximitySearchTypeID.IgnoreDist)
				{
					GuiManager.ErrorMessage("In Board::GetEmptyCell(), encountered an unhandled search type: " + searchType);
				}
				else
				{
					list.AddRange(cellRing);
				}
			}
		}
		if (list.Count == 0)
		{
			return null;
		}
		return Globals.RandomElement<Cell>(list);
	}
	/// <summary>
	/// Largest index distance from start to any board edge, used as an unlimited search radius. On
	/// a 10x8 board from (2,3): max(2,8) = 8 and max(3,5) = 5, giving 8.
	/// </summary>
	private int MaxCellCountToEdgeOfBoardFrom(Cell start)
	{
		int a = Mathf.Max(start.XIndex, this.m_widthInCells - start.XIndex);
		int b = Mathf.Max(start.YIndex, this.m_heightInCells - start.YIndex);
		return Mathf.Max(a, b);
	}
	/// <summary>
	/// Iterates backwards so that RemoveAt does not shift elements the loop has not visited yet.
	/// </summary>
	public void RemoveOccupiedCells(ref List<Cell> cells)
	{
		if (cells == null || cells.Count == 0)
		{
			return;
		}
		for (int i = cells.Count - 1; i >= 0; i--)
		{
			if (cells[i].Occupied)
			{
				cells.RemoveAt(i);
			}
		}
	}
	public void RemoveDeadCells(ref List<Cell> cells)
	{
		if (cells == null || cells.Count == 0)
		{
			return;
		}
		for (int i = cells.Count - 1; i >= 0; i--)
		{
			if (cells[i].DeathComponent != null)
			{
				cells.RemoveAt(i);
			}
		}
	}
	/// <summary>
	/// Walks the square perimeter at the given radius in order: top row left to right, right column
	/// downward, bottom row right to left, left column upward. Each segment stops one short of the
	/// next corner, so each of the 8*radius positions is visited once. For radius 1 around (5,5):
	/// (4,6),(5,6),(6,6),(6,5),(6,4),(5,4),(4,4),(4,5). Off-board and null squares are skipped.
	/// </summary>
	public List<Cell> GetCellRing(Cell center, int radius)
	{
		List<Cell> list = new List<Cell>();
		if (radius <= 0)
		{
			list.Add(center);
			return list;
		}
		int num = radius * 2;
		int i = center.XIndex - radius;
		int j = center.YIndex + radius;
		int num4 = i + num;
		int num5 = j;
		for (; i < num4; i++)
		{
			if (this.InBounds(i, j, true))
			{
				list.Add(this.m_cells[i][j]);
			}
		}
		num5 -= num;
		for (; j > num5; j--)
		{
			if (this.InBounds(i, j, true))
			{
				list.Add(this.m_cells[i][j]);
			}
		}
		num4 -= num;
		for (; i > num4; i--)
		{
			if (this.InBounds(i, j, true))
			{
				list.Add(this.m_cells[i][j]);
			}
		}
		num5 += num;
		for (; j < num5; j++)
		{
			if (this.InBounds(i, j, true))
			{
				list.Add(this.m_cells[i][j]);
			}
		}
		return list;
	}
	/// <summary>
	/// Traces the board's silhouette. From each square of the top row it scans down, from the right
	/// column it scans left, from the bottom row up, and from the left column right, keeping the
	/// first cell it hits. Cells hit from more than one side are normally added only once. Each
	/// loop ends at the coordinate where the next one starts.
	/// </summary>
	private List<Cell> GetOutterCellRing()
	{
		List<Cell> list = new List<Cell>();
		int i = 0;
		int num = this.m_heightInCells - 1;
		Cell item = null;
		while (i < this.m_widthInCells - 1)
		{
			item = this.GetFirstCellInLine(i, num, 0, -1);
			if (item != null)
			{
				list.Add(item);
			}
			i++;
		}
		while (num > 0)
		{
			item = this.GetFirstCellInLine(i, num, -1, 0);
			if (item != null)
			{
				if (item.XIndex == i && item.YIndex == num)
				{
					list.Add(item);
				}
				else if (!list.Contains(item))
				{
					list.Add(item);
				}
			}
			num--;
		}
		while (i > 0)
		{
			item = this.GetFirstCellInLine(i, num, 0, 1);
			if (item != null)
			{
				if (item.XIndex == i && item.YIndex == num)
				{
					list.Add(item);
				}
				else if (!list.Contains(item))
				{
					list.Add(item);
				}
			}
			i--;
		}
		while (num < this.m_heightInCells - 1)
		{
			item = this.GetFirstCellInLine(i, num, 1, 0);
			if (item != null)
			{
				if (item.XIndex == i && item.YIndex == num)
				{
					list.Add(item);
				}
				else if (!list.Contains(item))
				{
					list.Add(item);
				}
			}
			num++;
		}
		return list;
	}
	/// <summary>
	/// Returns the first non-null cell from the start square onward, stepping by the deltas. It
	/// returns null if the walk leaves the board first, and it reports an error if the start itself
	/// is out of bounds.
	/// </summary>
	public Cell GetFirstCellInLine(int startXIndex, int startYIndex, int xDelta, int yDelta)
	{
		if (xDelta == 0 && yDelta == 0)
		{
			GuiManager.ErrorMessage("GetFirstCellInLine() does not want xDelta and yDelta to both be 0. That makes no sense!");
			return null;
		}
		if (Mathf.Abs(xDelta + yDelta) > 1)
		{
			GuiManager.ErrorMessage("GetFirstCellInLine() only allows xDelta or yDelta to be non-zero. Not both.");
			return null;
		}
		Cell result = null;
		int num = startXIndex;
		int num2 = startYIndex;
		if (!this.InBounds(num, num2, false))
		{
			GuiManager.ErrorMessage("The starting cell index given to GetFirstCellInLine() was out of bounds. This should never happen.");
			return null;
		}
		while (result == null)
		{
			if (!this.InBounds(num, num2, false))
			{
				break;
			}
			result = this.m_cells[num][num2];
			if (result != null)
			{
				return result;
			}
			num += xDelta;
			num2 += yDelta;
		}
		return null;
	}
	/// <summary>
	/// Repeated selection: each pass picks the remaining dead cell with the smallest squared
	/// distance, moves it to the result and drops it from the candidates. With NeedsHealing, cells
	/// that need no more healing are never picked, and the loop ends once no candidate qualifies.
	/// Returns null only when the board has no dead cells at all; otherwise the list may be shorter
	/// than numToFind, or empty.
	/// </summary>
	public List<Cell> GetDeadCellsClosestTo(Vector2 searchStart, int numToFind, DeadCellSearchID deadSearchType)
	{
		if (this.DeadCells.Count == 0)
		{
			return null;
		}
		List<Cell> list = new List<Cell>(this.DeadCells);
		List<Cell> list2 = new List<Cell>();
		bool flag = false;
		while (list2.Count < numToFind && list.Count != 0 && !flag)
		{
			float num = 3.40282347E+38f;
			Cell cell = null;
			foreach (Cell current in list)
			{
				if (deadSearchType == DeadCellSearchID.NeedsHealing)
				{
					if (!current.GetComponent<Component_FilledWithDeath>().NeedsMoreHealing)
					{
						continue;
					}
				}
				float sqrMagnitude = (current.Center - searchStart).sqrMagnitude;
				if (sqrMagnitude < num)
				{
					num = sqrMagnitude;
					cell = current;
				}
			}
			if (cell != null)
			{
				list2.Add(cell);
				list.Remove(cell);
			}
			else
			{
				flag = true;
			}
		}
		return list2;
	}
	/// <summary>
	/// Checks in three stages: the anchor is on the board, the far corner is on the board, and no
	/// covered square is null. For example, a 2x2 at (9,0) on a 10-wide board fails the second
	/// stage because 9+2-1 = 10. errorType decides which stages report errors; the result is the
	/// same either way.
	/// </summary>
	public bool WouldMetaCellBeOutOfBounds_OrOverNullCell(int boardX, int boardY, int metaCellWidth, int metaCellHeight, OOBErrorTypeID errorType)
	{
		if (boardX >= this.m_widthInCells || boardY >= this.m_heightInCells || boardX < 0 || boardY < 0)
		{
			if (errorType == OOBErrorTypeID.ShowIfLowerLeftAnchorIsOOB || errorType == OOBErrorTypeID.ShowIfAnyOOB)
			{
				GuiManager.ErrorMessage(string.Concat(new object[]
				{
					"MetaCell would be out of bounds: [",
					boardX,
					", ",
					boardY,
					"]   :("
				}));
			}
			return true;
		}
		if (boardX + metaCellWidth - 1 >= this.m_widthInCells || boardY + metaCellHeight - 1 >= this.m_heightInCells)
		{
			if (errorType == OOBErrorTypeID.ShowIfAnyOOB)
			{
				GuiManager.ErrorMessage(string.Concat(new object[]
				{
					"MetaCell would extend over the edge of the board. Lower left of MetaCell cell: [",
					boardX,
					", ",
					boardY,
					"] with dimensions ",
					metaCellWidth,
					" x ",
					metaCellHeight
				}));
			}
			return true;
		}
		bool errorIfNull = errorType == OOBErrorTypeID.ShowIfOverNullCell || errorType == OOBErrorTypeID.ShowIfAnyOOB;
		bool flag = this.WouldMetaCellBeOverNullCell(boardX, boardY, metaCellWidth, metaCellHeight, errorIfNull);
		return flag;
	}
	/// <summary>
	/// Indexes m_cells directly, so the whole footprint must already be known to be on the board.
	/// </summary>
	public bool WouldMetaCellBeOverNullCell(int boardX, int boardY, int metaCellWidth, int metaCellHeight, bool errorIfNull)
	{
		for (int i = boardX; i < boardX + metaCellWidth; i++)
		{
			for (int j = boardY; j < boardY + metaCellHeight; j++)
			{
				if (this.m_cells[i][j] == null)
				{
					if (errorIfNull)
					{
						GuiManager.ErrorMessage(string.Concat(new object[]
						{
							"MetaCell would be over a null cell inside the board at: [",
							i,
							", ",
							j,
							"]   :("
						}));
					}
					return true;
				}
			}
		}
		return false;
	}
	public MetaCell GetMetaCell(int boardX, int boardY, int metaCellWidth, int metaCellHeight, OOBErrorTypeID errorType)
	{
		bool flag = this.WouldMetaCellBeOutOfBounds_OrOverNullCell(boardX, boardY, metaCellWidth, metaCellHeight, errorType);
		if (flag)
		{
			return null;
		}
		return new MetaCell(boardX, boardY, metaCellWidth, metaCellHeight);
	}
	/// <summary>
	/// The lower-left corner is derived from the grid-space centre, then shifted so the footprint
	/// fits inside the board. If any covered square is null, it searches outward from the centre of
	/// the clamped lower-left cell, with no radius limit, accepting dead, occupied and sticky
	/// cells, and returns the nearest fit it finds.
	/// </summary>
	public MetaCell GetMetaCell_CenteredOn(float worldX, float worldY, int metaWidth, int metaHeight, bool errorIfOverNullCell = false)
	{
		Vector2 vector = Board.MapWorldToGrid(new Vector2(worldX, worldY));
		int num = this.GetLowerLeftMetaCellCornerIndex(vector.x, metaWidth);
		int num2 = this.GetLowerLeftMetaCellCornerIndex(vector.y, metaHeight);
		if (num < 0)
		{
			num = 0;
		}
		else if (num + metaWidth > this.m_widthInCells)
		{
			num = this.m_widthInCells - metaWidth;
		}
		if (num2 < 0)
		{
			num2 = 0;
		}
		else if (num2 + metaHeight > this.m_heightInCells)
		{
			num2 = this.m_heightInCells - metaHeight;
		}
		if (this.WouldMetaCellBeOverNullCell(num, num2, metaWidth, metaHeight, false))
		{
			if (errorIfOverNullCell)
			{
				Globals.RecordLog(string.Concat(new object[]
				{
					"Tried to get a centered MetaCell centered at (",
					worldX,
					", ",
					worldY,
					") but it was over a null cell."
				}));
			}
			Vector2 v = Board.MapGridToWorld((float)num + 0.5f, (float)num2 + 0.5f);
			return this.GetMetaCellNear(v, 1, 1, true, -1, metaWidth, metaHeight, CellProximitySearchTypeID.PreferCloser, CellAdjacencySearchTypeID.AllowAll, true, true, true);
		}
		return new MetaCell(num, num2, metaWidth, metaHeight);
	}
	public MetaCell GetMetaCell_CenteredOn(float worldX, float worldY, DrawnObject forObject, bool errorIfOverNullCell = false)
	{
		return this.GetMetaCell_CenteredOn(worldX, worldY, forObject.Definition.WidthInTiles, forObject.Definition.HeightInTiles, errorIfOverNullCell);
	}
	public MetaCell GetMetaCell_WithLowerLeftIndex(int lowerLeftXIndex, int lowerLeftYIndex, int metaWidth, int metaHeight, OOBErrorTypeID errorType)
	{
		if (this.WouldMetaCellBeOutOfBounds_OrOverNullCell(lowerLeftXIndex, lowerLeftYIndex, metaWidth, metaHeight, errorType))
		{
			return null;
		}
		return new MetaCell(lowerLeftXIndex, lowerLeftYIndex, metaWidth, metaHeight);
	}
	/// <summary>
	/// Odd sizes subtract the half-width and truncate: for size 3 at 7.4, 7.4 - 1 = 6.4 gives 6, so
	/// cells 6, 7 and 8 are covered. Even sizes subtract (size-2)/2, then keep the truncated value
	/// if Globals.GetRemainder reports more than 0.5, or use one less otherwise. The cast truncates
	/// toward zero, and callers clamp the result into the board.
	/// </summary>
	private int GetLowerLeftMetaCellCornerIndex(float metaCellCenterCoordinate, int dimensionSizeInCells)
	{
		int result;
		if (dimensionSizeInCells % 2 == 0)
		{
			metaCellCenterCoordinate -= (float)((dimensionSizeInCells - 2) / 2);
			float remainder = Globals.GetRemainder(metaCellCenterCoordinate);
			if (remainder > 0.5f)
			{
				result = (int)metaCellCenterCoordinate;
			}
			else
			{
				result = (int)metaCellCenterCoordinate - 1;
			}
		}
		else
		{
			metaCellCenterCoordinate -= (float)((dimensionSizeInCells - 1) / 2);
			result = (int)metaCellCenterCoordinate;
		}
		return result;
	}
	public MetaCell GetEmptyMetaCellNear(MetaCell searchAround, bool allowOverlapOfCenter, int searchCellRadius, int metaWidth, int metaHeight, CellProximitySearchTypeID searchType = CellProximitySearchTypeID.PreferCloser, CellAdjacencySearchTypeID adjacencyPreference = CellAdjacencySearchTypeID.AllowAll, bool allowDeadCells = false, bool allowStickyCells = true)
	{
		return this.GetEmptyMetaCellNear(searchAround.Anchor.Center, searchAround.m_widthInCells, searchAround.m_heightInCells, allowOverlapOfCenter, searchCellRadius, metaWidth, metaHeight, searchType, adjacencyPreference, allowDeadCells, allowStickyCells);
	}
	public MetaCell GetEmptyMetaCellNear(Vector2 lowerLeftCellSearchAnchorWorld, int innerCellWidth, int innerCellHeight, bool allowOverlapOfCenter, int maxSearchCellRadius, int metaWidth, int metaHeight, CellProximitySearchTypeID searchType = CellProximitySearchTypeID.PreferCloser, CellAdjacencySearchTypeID adjacencyPreference = CellAdjacencySearchTypeID.AllowAll, bool allowDeadCells = false, bool allowStickyCells = true)
	{
		return this.GetMetaCellNear(lowerLeftCellSearchAnchorWorld, innerCellWidth, innerCellHeight, allowOverlapOfCenter, maxSearchCellRadius, metaWidth, metaHeight, searchType, adjacencyPreference, allowDeadCells, false, allowStickyCells);
	}
	/// <summary>
	/// Sizes below 1 are raised to 1, and an error is reported. Rings around the inner area grow
	/// from radius 0; PreferCloser stops at the first ring with a valid MetaCell, while IgnoreDist
	/// gathers all of them. MustMatch narrows the result to candidates that share a row or column
	/// span with the inner area, but only if at least one candidate remains after filtering.
	/// </summary>
	public MetaCell GetMetaCellNear(Vector2 lowerLeftCellSearchAnchorWorld, int innerCellWidth, int innerCellHeight, bool allowOverlapOfCenter, int maxSearchCellRadius, int metaWidth, int metaHeight, CellProximitySearchTypeID searchType, CellAdjacencySearchTypeID adjacencyPreference, bool allowDeadCells, bool allowOccupiedCells, bool allowStickyCells)
	{
		if (innerCellWidth < 1)
		{
			innerCellWidth = 1;
			GuiManager.ErrorMessage("innerCellWidth passed in as less than 1. 1 is minimum allowed. If you want to search from the middle, just set radius to 0.");
		}
		if (innerCellHeight < 1)
		{
			innerCellHeight = 1;
			GuiManager.ErrorMessage("innerCellHeight passed in as less than 1. 1 is minimum allowed. If you want to search from the middle, just set radius to 0.");
		}
		List<MetaCell> list = new List<MetaCell>();
		Cell cellNear = this.GetCellNear(lowerLeftCellSearchAnchorWorld.x, lowerLeftCellSearchAnchorWorld.y);
		if (maxSearchCellRadius < 0)
		{
			maxSearchCellRadius = this.MaxCellCountToEdgeOfBoardFrom(cellNear);
		}
		for (int i = 0; i <= maxSearchCellRadius; i++)
		{
			List<MetaCell> metaCellRing = this.GetMetaCellRing(cellNear, innerCellWidth, innerCellHeight, allowOverlapOfCenter, i, metaWidth, metaHeight, allowOccupiedCells, allowDeadCells, allowStickyCells);
			if (metaCellRing.Count != 0)
			{
				if (searchType == CellProximitySearchTypeID.PreferCloser)
				{
					list = metaCellRing;
					break;
				}
				if (searchType != CellProximitySearchTypeID.IgnoreDist)
				{
					GuiManager.ErrorMessage("In Board::GetEmptyMetaCellNear(), encountered an unhandled search type: " + searchType);
				}
				else
				{
					list.AddRange(metaCellRing);
				}
			}
		}
		if (adjacencyPreference == CellAdjacencySearchTypeID.MustMatch)
		{
			List<MetaCell> listWithRemovedNonAdjacentCells = this.GetListWithRemovedNonAdjacentCells(list, new MetaCell(cellNear.XIndex, cellNear.YIndex, innerCellWidth, innerCellHeight));
			if (listWithRemovedNonAdjacentCells.Count != 0)
			{
				list = listWithRemovedNonAdjacentCells;
			}
		}
		if (list.Count == 0)
		{
			return null;
		}
		return Globals.RandomElement<MetaCell>(list);
	}
	private List<MetaCell> GetListWithRemovedNonAdjacentCells(List<MetaCell> metaCells, MetaCell compareTo)
	{
		List<MetaCell> list = new List<MetaCell>();
		for (int i = 0; i < metaCells.Count; i++)
		{
			MetaCell metaCell = metaCells[i];
			if (metaCell.SharesXorYOverlap(compareTo))
			{
				list.Add(metaCell);
			}
		}
		return list;
	}
	public List<MetaCell> GetMetaCellRing(MetaCell around, bool allowOverlapOfCenter, int radius, int metaWidth, int metaHeight, bool allowOccupiedCells, bool allowDeadCells, bool allowStickyCells)
	{
		return this.GetMetaCellRing(around.Anchor, around.m_widthInCells, around.m_heightInCells, allowOverlapOfCenter, radius, metaWidth, metaHeight, allowOccupiedCells, allowDeadCells, allowStickyCells);
	}
	/// <summary>
	/// Ring positions are lower-left corners of candidate footprints. Without overlap, the range is
	/// widened by the footprint size minus 1, so candidates sit just outside the anchor. With
	/// anchor (5,5) of size 1x1, radius 1 and a 2x2 footprint, corners run over 3..6 on both axes.
	/// With overlap, the range shrinks to 4..6, so a footprint can cover the anchor. The perimeter
	/// is walked in the same order as GetCellRing.
	/// </summary>
	public List<MetaCell> GetMetaCellRing(Cell lowerLeftAnchor, int anchorWidth, int anchorHeight, bool allowOverlapOfCenter, int radius, int metaWidth, int metaHeight, bool allowOccupiedCells, bool allowDeadCells, bool allowStickyCells)
	{
		if (anchorWidth < 1)
		{
			anchorWidth = 1;
			GuiManager.ErrorMessage("anchorWidth passed in as less than 1. 1 is minimum allowed. If you want to search from the middle, just set radius to 0.");
		}
		if (anchorHeight < 1)
		{
			anchorHeight = 1;
			GuiManager.ErrorMessage("anchorHeight passed in as less than 1. 1 is minimum allowed. If you want to search from the middle, just set radius to 0.");
		}
		List<MetaCell> list = new List<MetaCell>();
		// At radius 0 the only candidate is the footprint placed directly on the anchor.
		if (radius <= 0)
		{
			MetaCell metaCell = this.GetMetaCell_WithLowerLeftIndex(lowerLeftAnchor.XIndex, lowerLeftAnchor.YIndex, metaWidth, metaHeight, OOBErrorTypeID.ShowIfLowerLeftAnchorIsOOB);
			if (metaCell != null && metaCell.MeetsRequirements(allowOccupiedCells, allowDeadCells, allowStickyCells))
			{
				list.Add(metaCell);
			}
			return list;
		}
		int num = (!allowOverlapOfCenter) ? metaWidth : 1;
		int num2 = (!allowOverlapOfCenter) ? metaHeight : 1;
		int num3 = lowerLeftAnchor.XIndex - radius - (num - 1);
		int num4 = lowerLeftAnchor.XIndex + (anchorWidth - 1) + radius;
		int num5 = lowerLeftAnchor.YIndex - radius - (num2 - 1);
		int num6 = lowerLeftAnchor.YIndex + (anchorHeight - 1) + radius;
		MetaCell item;
		int i = num3;
		int j = num6;
		for (; i < num4; i++)
		{
			item = this.GetMetaCell_WithLowerLeftIndex(i, j, metaWidth, metaHeight, OOBErrorTypeID.SuppressErrors);
			if (item != null && item.MeetsRequirements(allowOccupiedCells, allowDeadCells, allowStickyCells))
			{
				list.Add(item);
			}
		}
		for (; j > num5; j--)
		{
			item = this.GetMetaCell_WithLowerLeftIndex(i, j, metaWidth, metaHeight, OOBErrorTypeID.SuppressErrors);
			if (item != null && item.MeetsRequirements(allowOccupiedCells, allowDeadCells, allowStickyCells))
			{
				list.Add(item);
			}
		}
		for (; i > num3; i--)
		{
			item = this.GetMetaCell_WithLowerLeftIndex(i, j, metaWidth, metaHeight, OOBErrorTypeID.SuppressErrors);
			if (item != null && item.MeetsRequirements(allowOccupiedCells, allowDeadCells, allowStickyCells))
			{
				list.Add(item);
			}
		}
		for (; j < num6; j++)
		{
			item = this.GetMetaCell_WithLowerLeftIndex(i, j, metaWidth, metaHeight, OOBErrorTypeID.SuppressErrors);
			if (item != null && item.MeetsRequirements(allowOccupiedCells, allowDeadCells, allowStickyCells))
			{
				list.Add(item);
			}
		}
		return list;
	}
	public MetaCell GetClosestMetaCellToScreenCenter()
	{
		Vector3 screenCenterInWorldSpace = GuiManager.GetScreenCenterInWorldSpace();
		return Singleton<Board>.Instance.GetMetaCell_CenteredOn(screenCenterInWorldSpace.x, screenCenterInWorldSpace.y, 1, 1, false);
	}
	/// <summary>
	/// Only the anchor cell of each occupant's MetaCell is matched, so a multi-tile object appears
	/// once rather than once per covered cell.
	/// </summary>
	public List<MetaCell> GetMetaCellsWithOccupantOfType(MatchObjectDefinition defToMatch, bool allowDeadCells = false)
	{
		List<MetaCell> list = new List<MetaCell>();
		foreach (Cell current in this.LivingCells)
		{
			if (current.Occupied && current.Occupant.Definition == defToMatch && current.Occupant.m_metaCell.Anchor == current)
			{
				list.Add(current.Occupant.m_metaCell);
			}
		}
		if (allowDeadCells)
		{
			foreach (Cell current2 in this.DeadCells)
			{
				if (current2.Occupied && current2.Occupant.Definition == defToMatch && current2.Occupant.m_metaCell.Anchor == current2)
				{
					list.Add(current2.Occupant.m_metaCell);
				}
			}
		}
		return list;
	}
	public List<MetaCell> GetMetaCellsWithOccupantOfSameChainAs(string chain, int chainIndexToBiasToward, bool allowDeadCells = false)
	{
		List<MetaCell> list = new List<MetaCell>();
		foreach (Cell current in this.LivingCells)
		{
			if (current.Occupied && current.Occupant.Definition.HasChain && current.Occupant.m_metaCell.Anchor == current && current.Occupant.Definition.EnglishChainName == chain)
			{
				list.Add(current.Occupant.m_metaCell);
			}
		}
		if (allowDeadCells)
		{
			foreach (Cell current2 in this.DeadCells)
			{
				if (current2.Occupied && current2.Occupant.Definition.HasChain && current2.Occupant.m_metaCell.Anchor == current2 && current2.Occupant.Definition.EnglishChainName == chain)
				{
					list.Add(current2.Occupant.m_metaCell);
				}
			}
		}
		// Keeps only the matches whose chain position is closest to the bias index. With positions
		// 1, 3 and 4 and a bias of 2, the distances are 1, 1 and 2, so the objects at 1 and 3 are
		// kept.
		if (chainIndexToBiasToward >= 0 && list.Count > 0)
		{
			int num = 2147483647;
			foreach (MetaCell current3 in list)
			{
				int num2 = current3.Anchor.Occupant.Definition.ChainPosition - chainIndexToBiasToward;
				num2 = Mathf.Abs(num2);
				if (num2 < num)
				{
					num = num2;
				}
			}
			List<MetaCell> list2 = new List<MetaCell>();
			foreach (MetaCell current4 in list)
			{
				int num2 = current4.Anchor.Occupant.Definition.ChainPosition - chainIndexToBiasToward;
				num2 = Mathf.Abs(num2);
				if (num2 <= num)
				{
					list2.Add(current4);
				}
			}
			if (list2.Count == 0)
			{
				GuiManager.ErrorMessage("Ended up with 0 meta cells in list:closestMetaCellsToBias.");
			}
			else
			{
				list = list2;
			}
		}
		return list;
	}
	public void TryAddLevelDyingVFX()
	{
		// Particles are added only when the number of living cells is at or below
		// k_tilesLeftAtWhichToAddLevelDyingVFX.
		if (this.LivingCells.Count > Board.k_tilesLeftAtWhichToAddLevelDyingVFX)
		{
			return;
		}
		ParticleManager.AddLoopedParticlesAt("ParticleRoot_LevelIsDying", Board.CentralParticleLocator, this.LevelDyingParticleKey);
	}
	public void TryRemoveLevelDyingVFX()
	{
		if (this.LivingCells.Count > Board.k_tilesLeftAtWhichToAddLevelDyingVFX)
		{
			return;
		}
		ParticleManager.RemoveLoopedParticlesFrom("ParticleRoot_LevelIsDying", this.LevelDyingParticleKey, false);
	}
	/// <summary>
	/// Fogged squares count as fogged, and also as unhealed when the map has a ground tile there,
	/// since they never hold a cell. Unfogged squares count only when a cell exists, as unhealed if
	/// dead and healed otherwise.
	/// </summary>
	public void SetLandHealthStats(out int unhealedCellCount, out int healedCellCount, out int foggedCellCount)
	{
		unhealedCellCount = 0;
		foggedCellCount = 0;
		healedCellCount = 0;
		Cell cell = null;
		TiledTile tiledTile = null;
		for (int i = 0; i < this.m_cells.Length; i++)
		{
			for (int j = 0; j < this.m_cells[i].Length; j++)
			{
				if (this.m_fogMap.FoggedAt(i, j))
				{
					foggedCellCount++;
					tiledTile = this.m_mapData.Layers[MapTileLayerID.Ground][i][j];
					if (tiledTile != null)
					{
						unhealedCellCount++;
					}
				}
				else
				{
					cell = this.m_cells[i][j];
					if (!(cell == null))
					{
						if (cell.Dead)
						{
							unhealedCellCount++;
						}
						else
						{
							healedCellCount++;
						}
					}
				}
			}
		}
	}
	public int GetInitialHealedCellCount()
	{
		return this._initialHealedCellCount;
	}
	public int GetHealedCellCount()
	{
		int result;
		int num;
		int num2;
		this.SetLandHealthStats(out result, out num, out num2);
		return num;
	}
	public bool BoardTooFullFor(string prefabName)
	{
		return this.BoardTooFullFor(MatchObjectDefinition.Definitions[prefabName]);
	}
	/// <summary>
	/// Objects that need no cell placement never fill the board. A single tile needs more than two
	/// empty, living cells that are not locked keyholes. A larger object needs at least
	/// width*height+2 empty living cells (6 for 2x2). It also needs some empty living cell whose
	/// block to the upper right is on the board and is fully empty, alive and unlocked; the first
	/// such block found returns false.
	/// </summary>
	public bool BoardTooFullFor(MatchObjectDefinition def)
	{
		if (!def.RequiresCellPlacement)
		{
			return false;
		}
		if (def.WidthInTiles == 1 && def.HeightInTiles == 1)
		{
			return (from cell in this.EmptyLivingCells
				where cell != null && (!cell.IsKeyhole || cell.IsUnlocked)
				select cell).Count<Cell>() <= 2;
		}
		int num = def.WidthInTiles * def.HeightInTiles + 2;
		if (this.EmptyLivingCells.Count < num)
		{
			return true;
		}
		bool flag = false;
		for (int i = 0; i < this.EmptyLivingCells.Count; i++)
		{
			Cell cell2 = this.EmptyLivingCells[i];
			if (cell2.XIndex + def.WidthInTiles <= this.m_widthInCells && cell2.YIndex + def.HeightInTiles <= this.m_heightInCells)
			{
				for (int j = cell2.XIndex; j < cell2.XIndex + def.WidthInTiles; j++)
				{
					for (int k = cell2.YIndex; k < cell2.YIndex + def.HeightInTiles; k++)
					{
						if (this.m_cells[j][k] == null || !this.m_cells[j][k].EmptyAndAlive || (this.m_cells[j][k].IsKeyhole && !this.m_cells[j][k].IsUnlocked))
						{
							flag = true;
							break;
						}
					}
					if (flag)
					{
						break;
					}
				}
				if (!flag)
				{
					return false;
				}
				flag = false;
			}
		}
		return true;
	}
	public bool OverNullCell(int xIndex, int yIndex)
	{
		return this.m_cells[xIndex][yIndex] == null;
	}
	public bool InBounds(int xIndex, int yIndex, bool alsoCheckForNullInternalCells)
	{
		return xIndex >= 0 && xIndex < this.m_widthInCells && yIndex >= 0 && yIndex < this.m_heightInCells && (!alsoCheckForNullInternalCells || !(this.m_cells[xIndex][yIndex] == null));
	}
	/// <summary>
	/// The explicit check for negative values is needed because the int cast truncates toward zero:
	/// -0.5 would otherwise become 0 and pass as inside the board.
	/// </summary>
	public bool InBounds(float xCellSpace, float yCellSpace, bool alsoCheckForNullInternalCells)
	{
		return xCellSpace >= 0f && yCellSpace >= 0f && this.InBounds((int)xCellSpace, (int)yCellSpace, alsoCheckForNullInternalCells);
	}
	public bool InBounds_WorldSpace(float xWorld, float yWorld, bool alsoCheckForNullInternalCells)
	{
		Vector2 vector = Board.MapWorldToGrid(new Vector2(xWorld, yWorld));
		return this.InBounds(vector.x, vector.y, alsoCheckForNullInternalCells);
	}
	public bool InBounds_WorldSpace(Vector2 pos, bool alsoCheckForNullInternalCells = false)
	{
		Vector2 vector = Board.MapWorldToGrid(pos);
		return this.InBounds(vector.x, vector.y, alsoCheckForNullInternalCells);
	}
	public bool InWideBounds_WorldSpace(Vector3 pos)
	{
		return this.m_boundsWideForOffGridObjects.Contains(pos);
	}
	/// <summary>
	/// Each cell hit by at least one object is cleared once, the first time it is reached in this
	/// call, and then gathers every object over it. Cells that no object lands on keep their
	/// previous lists.
	/// </summary>
	public void UpdateOffGridMatchLocations(List<DrawnObject> objectsOfType)
	{
		List<Cell> list = new List<Cell>();
		foreach (DrawnObject current in objectsOfType)
		{
			Cell cell = this.GetCell(current.X, current.Y);
			if (!(cell == null))
			{
				if (!list.Contains(cell))
				{
					cell.ClearOffGridMatchObjects();
					list.Add(cell);
				}
				cell.AddOffGridMatchObject(current);
			}
		}
	}
	/// <summary>
	/// Requires that no dead cells remain and that every fog area left on the map is of a premium
	/// type.
	/// </summary>
	public bool IsAllLandHealed_ExcludingFoggedPremium()
	{
		if (this.DeadCells.Count != 0)
		{
			return false;
		}
		foreach (Component_FogArea current in this.m_fogMap.FogAreas.Values)
		{
			if (!current.IsAnyPremiumType())
			{
				return false;
			}
		}
		return true;
	}
	/// <summary>
	/// Applies the inverse matrix through the determinant. Grid (1,0) maps to world (A, C) =
	/// (1.202107, 0.261094); back here, x = (D*A - B*C)/det = 1 and y = (A*C - C*A)/det = 0.
	/// </summary>
	public static Vector2 MapWorldToGrid(Vector2 worldCoords)
	{
		float x = (Board.D * worldCoords.x - Board.B * worldCoords.y) / Board.AD_minus_BC;
		float y = (Board.A * worldCoords.y - Board.C * worldCoords.x) / Board.AD_minus_BC;
		return new Vector2(x, y);
	}
	public static Vector2 MapGridToWorld(Vector2 gridCoords)
	{
		return Board.MapGridToWorld(gridCoords.x, gridCoords.y);
	}
	public static Vector2 MapGridToWorld(float xInGridCoords, float yInGridCoords)
	{
		float x = Board.A * xInGridCoords + Board.B * yInGridCoords;
		float y = Board.C * xInGridCoords + Board.D * yInGridCoords;
		return new Vector2(x, y);
	}
	/// <summary>
	/// Writes one entry per existing cell, so squares without a cell are absent from the save,
	/// followed by the fog map's own data.
	/// </summary>
	public SaveData_Board GetSaveDataObject()
	{
		SaveData_Board saveData_Board = new SaveData_Board();
		saveData_Board.m_cellsData = new List<SaveData_Cell>();
		for (int i = 0; i < this.m_widthInCells; i++)
		{
			for (int j = 0; j < this.m_heightInCells; j++)
			{
				if (!(this.m_cells[i][j] == null))
				{
					saveData_Board.m_cellsData.Add(this.m_cells[i][j].GetSaveDataObject());
				}
			}
		}
		saveData_Board.m_fogMapData = this.m_fogMap.GetSaveDataObject();
		return saveData_Board;
	}
	private void LoadFromSave_DeathLayer()
	{
		SaveData_Board boardData = SaveData_Level.CurrentLoadedData.m_boardData;
		int num;
		int num2;
		foreach (SaveData_Cell current in boardData.m_cellsData)
		{
			num = current.m_xIndex;
			num2 = current.m_yIndex;
			// A saved square that is off the board or has no cell here is reported, except on the
			// level whose ID is "Level_Home", and is then skipped.
			if (!this.InBounds(num, num2, true))
			{
				if (this.m_ownerLevel.ID != "Level_Home")
				{
					GuiManager.ErrorMessage(string.Concat(new object[]
					{
						"Loaded cell data has index out of bounds for the current board. Did the board size change? Or did fog get added after the board was saved? If so, this message can be ignored. Index: [",
						num,
						", ",
						num2,
						"]"
					}));
				}
			}
			else
			{
				Cell cell = this.m_cells[num][num2];
				cell.InitFromLoadedData(current);
				TiledTile tiledTile = this.m_mapData.Layers[MapTileLayerID.Death][num][num2];
				// A cell restored as dead also receives the map's original dead level for its
				// square.
				if (tiledTile != null)
				{
					if (cell.Dead)
					{
						cell.DeathComponent.SetOriginalDeadLevelValue(tiledTile.DeadLevelValue);
					}
				}
			}
		}
		if (DEBUG.PrintSaveLoadMessages)
		{
			Globals.LogUnityMessage("Death Cell Data Loaded from: " + this.m_ownerLevel.SaveFileName);
		}
	}
	private void LoadFromSave_EntitiesLayer()
	{
		List<SaveData_DrawnObject> drawnObjectsData = SaveData_Level.CurrentLoadedData.m_drawnObjectsData;
		foreach (SaveData_DrawnObject current in drawnObjectsData)
		{
			// Each saved entity is created inside its own try block, so a single bad object is
			// reported and the rest still load.
			try
			{
				this.LoadFromSave_EntitiesLayer_SingleEntity(current);
			}
			catch (Exception exception)
			{
				GuiManager.ErrorMessage(exception, "ERROR Initializing object from save data. The data loaded fine from the save file, but creating the object failed: " + current.m_prefabName);
			}
		}
		// Owned monsters for this level are created only if they are valid, their prefab has a
		// definition and can be created. They are then moved back within bounds if needed.
		List<SaveData_DrawnObject> monstersWithCurrentLevel = OwnedMonsterManager.GetMonstersWithCurrentLevel(this.m_ownerLevel.ID);
		foreach (SaveData_DrawnObject current2 in monstersWithCurrentLevel)
		{
			if (current2.IsValid())
			{
				if (MatchObjectDefinition.Definitions.ContainsKey(current2.m_prefabName))
				{
					if (DrawnObject.CanCreateObjectPrefab(current2.m_prefabName))
					{
						DrawnObject drawnObject = DrawnObject.LoadFromSave_Entity(current2, false);
						if (!(drawnObject == null))
						{
							drawnObject.MoveOffGridObjInBoundsIfNeeded();
						}
					}
				}
			}
		}
		if (DEBUG.PrintSaveLoadMessages)
		{
			Globals.LogUnityMessage("Entities Data Loaded from: " + this.m_ownerLevel.SaveFileName);
		}
	}
	private void LoadFromSave_EntitiesLayer_SingleEntity(SaveData_DrawnObject loadedDrawnObjectData)
	{
		MatchObjectDefinition definition = loadedDrawnObjectData.Definition;
		if (definition != null)
		{
			// When the definition is known, the saved position is first passed through the wide
			// level-bounds check, and the saved size is replaced by the definition's size.
			loadedDrawnObjectData.m_position = Globals.WideLevelBoundsCheck(definition, loadedDrawnObjectData.m_position);
		}
		Vector3 position = loadedDrawnObjectData.m_position;
		int widthInTiles = (definition != null) ? definition.WidthInTiles : loadedDrawnObjectData.m_widthInTiles;
		int num = (definition != null) ? definition.HeightInTiles : loadedDrawnObjectData.m_heightInTiles;
		bool flag = widthInTiles > 0 && num > 0;
		if (flag)
		{
			MetaCell metaCell_CenteredOn = Singleton<Board>.Instance.GetMetaCell_CenteredOn(position.x, position.y, widthInTiles, num, false);
			if (metaCell_CenteredOn != null && metaCell_CenteredOn.HasCell)
			{
				Cell anchor = metaCell_CenteredOn.Anchor;
				TiledTile tiledTile = this.m_mapData.Keyholes[anchor.XIndex][anchor.YIndex];
				// A saved object matching the key object of a still-locked keyhole at its anchor
				// recreates the keyhole rather than placing the object itself.
				if (tiledTile != null && !anchor.IsUnlocked && definition != null && loadedDrawnObjectData.Definition.Name.Equals(anchor.KeyObjectDefinition.Name))
				{
					BrataRen.MergeDragons.CloudDungeon.MakeCellKeyhole(metaCell_CenteredOn, anchor.KeyedFogGroupId, loadedDrawnObjectData.Definition);
				}
				else
				{
					DrawnObject.LoadFromSave_Entity(loadedDrawnObjectData, false);
				}
			}
			else
			{
				DrawnObject.LoadFromSave_Entity(loadedDrawnObjectData, false);
			}
		}
		else
		{
			// An object with no usable size cannot be matched to cells. It is recorded as an
			// exception, and loading it is still attempted.
			Globals.RecordException("UnknownObjectInSave", string.Format("We are trying to load an object without its size/data: {0}", loadedDrawnObjectData.m_prefabName), null);
			DrawnObject.LoadFromSave_Entity(loadedDrawnObjectData, false);
		}
	}
}
