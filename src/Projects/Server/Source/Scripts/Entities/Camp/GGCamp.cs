/*
 * Builds a view of another player's camp from their saved level and monster data: ground tiles,
 * fog, saved objects and up to 20 wandering dragons, then sets up the camera and starts input
 * handling. LoadCamp does all the building. It fills visibleIndices, which GetDragonDestination
 * later samples for every dragon's wandering target. It enables the component last, so LateUpdate
 * drives input and camera only after the camera is initialized. One GGUserModel feeds the labels,
 * the invite buttons and the report popup.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Linq;
using Nakama;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Friends;
using BrataRen.MergeDragons.Goals;
using BrataRen.Framework.Services.AssetBundles;

namespace BrataRen.MergeDragons {
	public class GGCamp : MonoBehaviour{
		public Component_NGUI_CampProfilePic photoImage;
		public UILabel dragonPowerLabel;
		public UILabel scoreLabel;
		public UILabel starsLabel;
		public UILabel nameLabel;
		public GameObject inviteButton;
		public GameObject inviteSent;
		public GameObject reportButton;

		public GGIsometric iso;

		public GGGrid<Cell> ground;
		/// <summary>
		/// Indices of cells that received a tile, meaning unfogged positions that are not empty in
		/// the map; this is the only source of dragon wander targets.
		/// </summary>
		List<GGIndex> visibleIndices;
		/// <summary>
		/// Indices covered by fog; one fog object is spawned for each.
		/// </summary>
		List<GGIndex> foggedIndices;

		GGUserModel user;
		GGFriendCamp friendCampData;

		/// <summary>
		/// Chooses the fog prefab from the goal type that unlocks a fog group. Every fog group in
		/// the home level must have one of these four goal types, or the dictionary lookup in
		/// LoadCamp throws KeyNotFoundException.
		/// </summary>
		static Dictionary<GameActionTypeID, string> fogPrefabMap = new Dictionary<GameActionTypeID, string> {
			{GameActionTypeID.PremiumLand, "Fog_Gold"},
			{GameActionTypeID.PremiumLand2, "Fog_Gold"},
			{GameActionTypeID.PremiumLand3, "Fog_Gold"},
			{GameActionTypeID.DragonPower, "Fog_Purple"},
		};

		void Awake () {
			// Stays off until LoadCamp finishes, so LateUpdate does not run before the camera has
			// its save data and bounds.
			enabled = false;
		}

		/// <summary>
		/// Each frame while enabled, runs the playing-state input pass, then the camera, then the
		/// final input pass, in that order.
		/// </summary>
		void LateUpdate() {
			InputManager.LateUpdate_PlayingState();
			CameraManager.Instance.LateUpdate_Custom();
			InputManager.FinalUpdate();
		}

		/// <summary>
		/// Builds the camp in a fixed order: labels, fog and death grids, ground tiles, fog
		/// objects, saved objects, dragons, camera, then enabling, music and the visit analytics
		/// event. The fog grid must exist before tiles are loaded because it decides which tiles
		/// are skipped.
		/// </summary>
		public void LoadCamp(
			GGUserModel i_user,
			GGFriendCamp i_campData)
		{
			user = i_user;
			friendCampData = i_campData;

			// Fixed projection from grid coordinates to world positions. GetCenterPosition,
			// GetBounds and GetDragonDestination all depend on it, so it is set before anything is
			// placed.
			iso = new GGIsometric(1.202107f, -0.49975f, 0.261094f, 0.60745f);

			MapData mapData = i_campData.map;
			SaveData_Level levelSave = i_campData.level;
			SaveData_OwnedMonsters monsters = i_campData.monsters;

			nameLabel.text = user.CampName;
			scoreLabel.text = user.Score.ToString();
			starsLabel.text = user.StarCount.ToString();
			dragonPowerLabel.text = user.DragonPower.ToString();

			photoImage.Init(user.ProfilePicUrl, null);

			// Friends never see the invite button. For anyone else, the sent marker appears only
			// when the friend service reports an earlier invite to this user.
			bool canInvite = !(user is GGUserModel.Friend);
			inviteButton.SetActive(canInvite);
			inviteSent.SetActive(canInvite && LorraVex.GetFriendService().HasInviteBeenSent(user));

			GGIndex size = new GGIndex(mapData.m_widthInCells, mapData.m_heightInCells);

			// Fog Data
		
			SaveData_FogMap fogMap = levelSave.m_boardData.m_fogMapData;

			GGGrid<bool> fogs = new GGGrid<bool>(size);
			// A position counts as fogged when its fog group is anything other than NONE; the fog
			// map is indexed [x][y].
			fogs.Init(index => fogMap.m_fogGroupIDMap[index.x][index.y] != FogGroupID.NONE);
			
			//Death Data

			List<SaveData_Cell> cells = levelSave.m_boardData.m_cellsData;
			GGGrid<bool> deaths = new GGGrid<bool>(size);
			GGGrid<SaveData_DeathComponent> deathComps = new GGGrid<SaveData_DeathComponent>(size);
			// Only cells whose saved data has a death component are marked; GGGrid.Set silently
			// ignores indices outside the map size.
			foreach(SaveData_Cell cell in cells) {
				if (cell.m_exists_deathComponent) {
					GGIndex index = new GGIndex(cell.m_xIndex,  cell.m_yIndex);
					deaths.Set(index, true);
					deathComps.Set(index, cell.m_deathSaveData);
				}
			}


			// Load Tiles
			
			visibleIndices = new List<GGIndex>();
			// Fogged positions and positions with no tile get no Cell and stay null in the grid.
			Cell[,] cells2D = LoadTiles(mapData.Ground, size, index => !fogs.Get(index)); // Pass in predicate which filters out fogged indices.
			ground = new GGGrid<Cell>(cells2D);
			ground.Enumerate((index, cell) => {
				if (cell != null) {
					// Linking runs in a second pass over the finished grid, so every neighbor
					// already exists; fogged, empty or off-map neighbors come back null.
					SetConnections(ground, cell, index);	// set up cell connections for auto wall/tuft placement
					cell.InitWallsAndTufts();   //initialize wall and tuft prefabs for borders
					// Death is restored only on visible tiles, so death saved on fogged cells is
					// not shown.
					if (deaths.Get(index)) {
						Component_FilledWithDeath deathComponent = cell.gameObject.AddComponent<Component_FilledWithDeath>();
						deathComponent.InitFromSave(deathComps.Get(index), cell.gameObject);
					}

					visibleIndices.Add(index);
				}
			}); 


			// Load Fog

			foggedIndices = new List<GGIndex>();

			LevelData levelData = LevelDataManager.LevelData["Level_Home"];
			UberDictionary<FogGroupID, Goal> fogGoals = levelData.FogGoals;
			
			fogs.Enumerate((index, isFogged) => {
				if (isFogged){
					FogGroupID fogGroup = fogMap.m_fogGroupIDMap[index.x][index.y];
					// The fog group's unlock goal type, taken from the home level data, selects
					// gold or purple fog through fogPrefabMap.
					GameActionTypeID fogActionType = fogGoals[fogGroup].GoalType;
					GameObject fog = Globals.CreateFromPrefab(fogPrefabMap[fogActionType]);
					DrawnObject fogDrawObj = fog.GetComponent<DrawnObject>();
					// Fog is placed at the cell center and parented under the camp before its
					// DrawnObject component is removed.
					fogDrawObj.m_root.transform.position = GetCenterPosition(index);
					fogDrawObj.m_root.transform.SetParent(transform);

					fogDrawObj.DestroyComponent();

					foggedIndices.Add(index);
				}
			});

			// Load DrawnObjects

			List<SaveData_DrawnObject> drawn = levelSave.m_drawnObjectsData;
			foreach(SaveData_DrawnObject drawnObject in drawn){
				// Kala_Ship is never shown. Objects with no prefab, or whose asset bundle is known
				// but not yet loaded, are skipped instead of being loaded.
				if(drawnObject.m_prefabName.Equals("Kala_Ship")){
					continue;
				}

				if(!PrefabDB.PrefabExists(drawnObject.m_prefabName)){
					continue;
				}

				AssetMapBundle bundleInfo = LorraVex.GetAssetBundleService().GetBundleInfoForAsset(drawnObject.m_prefabName);
				if(bundleInfo != null && !LorraVex.GetAssetBundleService().IsAssetBundleLoaded(bundleInfo.name)){
					continue;
				}

				GameObject prefab = Globals.CreateFromPrefab(drawnObject.m_prefabName);

				DrawnObject drawComponent = prefab.GetComponentInChildren<DrawnObject>();

				// A loot orb needs at least one loot prefab name, and that prefab must exist;
				// otherwise the object just created is destroyed immediately and skipped. When
				// both hold, the orb shows the sprite copied from the first loot prefab's
				// DrawnObject.
				if(drawnObject.m_prefabName.StartsWith("Loot_Orb")){
					bool hasLootPrefabNames = drawnObject.m_customLootData.m_lootPrefabNames.Count > 0;
					if(!hasLootPrefabNames){
						drawComponent.DestroyComponent();
						UnityEngine.Object.DestroyImmediate(prefab);
						continue;
					}

					string adPrefabName = drawnObject.m_customLootData.m_lootPrefabNames[0];
					if(!PrefabDB.PrefabExists(adPrefabName)){
						drawComponent.DestroyComponent();
						UnityEngine.Object.DestroyImmediate(prefab);
						continue;
					}

					DrawnObject adDrawnObject = PrefabDB.GetPrefab(adPrefabName).GetComponentInChildren<DrawnObject>();
					SpriteRenderer adSpriteRendererToCopy = adDrawnObject.GetComponent<SpriteRenderer>();
					LootOrb orb = prefab.GetComponentInChildren<LootOrb>();
					orb.SetTreasureSprite(adSpriteRendererToCopy);
				}

				drawComponent.m_root.transform.position = drawnObject.m_position;
				drawComponent.m_root.transform.SetParent(transform);
				drawComponent.DestroyComponent();

				// Objects saved while dead get a new death component attached to the spawned
				// object.
				if(drawnObject.m_wasDeadWhenSaved) {
					Component_FilledWithDeath deathComponent = prefab.AddComponent<Component_FilledWithDeath>();
					deathComponent.InitDeadLevel(1, prefab, false);
				}

				// Every behaviour except DrawnObject is removed. The check is an exact type match,
				// so subclasses of DrawnObject are removed as well. LockedChestTestGraphicSwap is
				// initialized before its own removal, and Unity's Destroy takes effect only at the
				// end of the frame.
				MonoBehaviour[] comps = prefab.GetComponentsInChildren<MonoBehaviour>();
				foreach(MonoBehaviour comp in comps){
					Type type = comp.GetType();
					if(type == typeof(LockedChestTestGraphicSwap)){
						((LockedChestTestGraphicSwap)comp).Init();
					}

					if(type != typeof(DrawnObject)){
						Destroy(comp);
					}
				}
			}

			// Load Monsters

			IEnumerable<SaveData_DrawnObject> dragonsto20 = Enumerable.Empty<SaveData_DrawnObject>();

			// With at most 40 owned dragons, the first 20 values in enumeration order are shown,
			// with no filtering. With more, dragons are sorted into rarity and level groups and
			// each group contributes a quota: GetDragonCount gives 6, 6, 1, 1, 4 and 2 for the six
			// lists, exactly 20 when every list is large enough.
			if(monsters.OwnedMonsters.Count <= 40){
				dragonsto20 = monsters.OwnedMonsters.Values.Take<SaveData_DrawnObject>(20);
			}else{
				var catalog = CreateCatalog(monsters.OwnedMonsters.Values.ToArray());
				List<SaveData_DrawnObject> tempList = new List<SaveData_DrawnObject>();
				tempList.AddRange(catalog.highRarity.highLevels.Take(GetDragonCount(30, 20)));
				tempList.AddRange(catalog.highRarity.lowLevels.Take(GetDragonCount(30, 20)));
				tempList.AddRange(catalog.lowRarity.highLevels.Take(GetDragonCount(5, 20)));
				tempList.AddRange(catalog.lowRarity.lowLevels.Take(GetDragonCount(5, 20)));
				tempList.AddRange(catalog.others.highLevels.Take(GetDragonCount(20, 20)));
				tempList.AddRange(catalog.others.lowLevels.Take(GetDragonCount(10, 20)));

				// This fills up the remaining space of the 20 limit incase there is less of some category than the percentage.
				if(tempList.Count < 20){
					// Any shortfall is filled from the start of the full owned collection, which
					// skips the home, prefab and definition checks the catalog applies.
					tempList.AddRange(monsters.OwnedMonsters.Values.Take(20 - tempList.Count));
				}
				dragonsto20 = tempList;
			}

			foreach(SaveData_DrawnObject dragon in dragonsto20){
				// These are the same prefab and bundle checks used for saved objects, so dragons
				// can be dropped silently and fewer than 20 may appear.
				if(!PrefabDB.PrefabExists(dragon.m_prefabName)){
					continue;
				}

				AssetMapBundle bundleInfo = LorraVex.GetAssetBundleService().GetBundleInfoForAsset(dragon.m_prefabName);
				if(bundleInfo != null && !LorraVex.GetAssetBundleService().IsAssetBundleLoaded(bundleInfo.name)){
					continue;
				}

				GameObject dragonPrefab = Globals.CreateFromPrefab(dragon.m_prefabName);
				DrawnObject dragonDrawComponent = dragonPrefab.GetComponentInChildren<DrawnObject>();

				// Wandering runs on the root while bobbing and rotation run on the DrawnObject's
				// own object, so each motion drives a separate transform.
				GameObject dragonRoot = dragonDrawComponent.m_root;
				GameObject dragonVisionObject = dragonDrawComponent.gameObject;

				dragonDrawComponent.m_root.transform.position = dragon.m_position;
				dragonDrawComponent.m_root.transform.SetParent(transform);
				dragonDrawComponent.DestroyComponent();

				MonoBehaviour[] dragonComps = dragonPrefab.GetComponentsInChildren<MonoBehaviour>();
				foreach(MonoBehaviour comp in dragonComps){
					if(comp.GetType() != typeof(DrawnObject)){
						Destroy(comp);
					}
				}

				GGWanderer wanderer = dragonRoot.AddComponent<GGWanderer>();
				// GetDragonDestination is passed in as the callback that supplies each new target.
				wanderer.Init(2f, 0.65f, new RangeF(2.5f, 5.5f), GetDragonDestination);
				wanderer.StartWandering();

				GGFlying flying = dragonVisionObject.AddComponent<GGFlying>();
				flying.Init(0.22f, 2f, new RangeF(0f, 1f));
				flying.StartFlying();

				dragonVisionObject.AddComponent<GGRotator>();
			}

			SaveData_Camera camData = new SaveData_Camera();
			// The camera always starts at the same position and zoom, whatever the map size;
			// dragging is switched off for the visit.
			camData.m_position = new Vector3(7.10374f, 12.29979f, -10f);
			camData.m_orthographicSize = 8.104266f;

			InputManager.allowDrag = false;

			CameraManager.Instance.InitFromSaveData(camData);
			CameraManager.Instance.zoomMin = 1f;
			CameraManager.Instance.zoomMax = 12f;
			CameraManager.Instance.bounds = GetBounds(size);
			CameraManager.Instance.CheckForZoom();
			CameraManager.Instance.StayInBounds();

			enabled = true;

			Singleton<MusicManager>.Instance.StopTrack();
			// Invoke finds StartMusic by name, so renaming that method breaks the delayed restart
			// with no compile error.
			Invoke("StartMusic", 2f);
			Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Moon_RewardObtained);

			// Log analytics event
			GGAnalyticsHelper.SendFriendsEvent("visit", user.ServogramId, user.Tag);
		}

		/// <summary>
		/// Rounds the percentage share of limit upward. For example, 30% of 20 gives 6, 5% of 20
		/// gives exactly 1.0 and so 1, and 7% of 20 gives 1.4, which rounds up to 2. Dividing by
		/// 100f keeps the fraction before rounding.
		/// </summary>
		int GetDragonCount(int percentage, int limit)
		{
			return Mathf.CeilToInt( limit * percentage / 100f);
		}

		/// <summary>
		/// Sorts eligible dragons into three rarity groups, each split by level, then shuffles
		/// every list so the quotas take a random sample. A dragon is skipped when it has no
		/// monster data, is not at home, has no prefab or has no valid definition.
		/// </summary>
		DragonCatalog CreateCatalog(SaveData_DrawnObject[] dragons){
			var catalog = new DragonCatalog(){
				highRarity = new DragonGroup() {
					lowLevels = new List<SaveData_DrawnObject>(),
					highLevels = new List<SaveData_DrawnObject>(),
				},

				lowRarity = new DragonGroup() {
					lowLevels = new List<SaveData_DrawnObject>(),
					highLevels = new List<SaveData_DrawnObject>(),
				},

				others = new DragonGroup() {
					lowLevels = new List<SaveData_DrawnObject>(),
					highLevels = new List<SaveData_DrawnObject>(),
				}
			};

			foreach(var dragon in dragons){
				if(!dragon.m_exists_monsterData){
					continue;
				}

				var monsterData = dragon.m_monsterData;
				if(!monsterData.IsAtHome){
					continue;
				}

				if(!PrefabDB.PrefabExists(dragon.m_prefabName)){
					continue;
				}

				MatchObjectDefinition def = dragon.GetDefIfValid();
				if(def == null){
					continue;
				}

				RarityID rarity = def.Rarity.Rareness;
				switch(rarity){
					case RarityID.Event:
						AddToGroup(catalog.highRarity, dragon, def);
					break;

					case RarityID.Common:
						AddToGroup(catalog.lowRarity, dragon,  def);
					break;

					default:
						AddToGroup(catalog.others, dragon,  def);
					break;
				}
			}

			var random = new System.Random();
			random.Shuffle(catalog.highRarity.highLevels);
			random.Shuffle(catalog.highRarity.lowLevels);
			random.Shuffle(catalog.lowRarity.highLevels);
			random.Shuffle(catalog.lowRarity.lowLevels);
			random.Shuffle(catalog.others.highLevels);
			random.Shuffle(catalog.others.lowLevels);
			return catalog;
		}

		void AddToGroup(DragonGroup group, SaveData_DrawnObject save, MatchObjectDefinition def){
			// Item level 5 and above counts as high; level 4 and below counts as low.
			if(def.ItemLevel > 4){
				group.highLevels.Add(save);
			}else{
				group.lowLevels.Add(save);
			}
		}

		struct DragonCatalog{
			public DragonGroup highRarity;	// contains events
			public DragonGroup lowRarity;	// contains common
			public DragonGroup others;	// contains all other rarities
		}

		/// <summary>
		/// Because the struct only holds list references, copies of a group share the same two
		/// lists; that is why AddToGroup can fill them through a by-value parameter.
		/// </summary>
		struct DragonGroup{
			public List<SaveData_DrawnObject> lowLevels;
			public List<SaveData_DrawnObject> highLevels;
		}

		void StartMusic(){
			Singleton<MusicManager>.Instance.StartTrack();
		}

		/// <summary>
		/// Requests the home load and restarts the music at once, without the delay used on
		/// entering.
		/// </summary>
		public void QuitCamp()
		{
			Game.Instance.Request_LoadHome(false);
			Singleton<MusicManager>.Instance.StopTrack();
			Singleton<MusicManager>.Instance.StartTrack();
		}

		public void OpenDragonBook(){

		}

		public void CloseDragonBook(){

		}


		//---------------Load

		Cell[,] LoadTiles(TiledTile[][] tiles, GGIndex dimensions, Func<GGIndex, bool> predicate) {
			// Source tiles are indexed [x][y], but the result is [y, x], the layout GGGrid uses.
			// Positions with no tile, or that fail the predicate, stay null.
			Cell[,] cells = new Cell[dimensions.y, dimensions.x];
			for (int x = 0; x < dimensions.x; x++) {
				for (int y = 0; y < dimensions.y; y++) {
					TiledTile tile = tiles[x][y];
					if (tile == null) continue;

					GGIndex index = new GGIndex(x, y);
					if (!predicate(index)) continue;

					cells[y, x] = LoadTile(tile, index);
				}
			}
			return cells;
		}

		/// <summary>
		/// Places the instance at the cell center under the camp. Unity's GetComponent returns null
		/// when the prefab has no Cell, and LoadCamp's null check then skips that position.
		/// </summary>
		Cell LoadTile(TiledTile tile, GGIndex index) {
			GameObject prefab = Globals.CreateFromPrefab(tile.PrefabName);
			prefab.transform.position = GetCenterPosition(index);
			prefab.transform.SetParent(transform);
			return prefab.GetComponent<Cell>();

		}

		Vector3 GetCenterPosition(GGIndex index) {
			// Adding half a cell on both axes moves from the cell's corner to its center; for
			// example, index (2, 3) projects grid point (2.5, 3.5).
			return iso.GetPosition3D(index.ToVector2() + Vector2.one / 2f);
		}

		void SetConnections(GGGrid<Cell> grid, Cell cell, GGIndex index) {
			cell.m_right = grid.Get(index + new GGIndex(1, 0));
			cell.m_left = grid.Get(index + new GGIndex(-1, 0));
			cell.m_down = grid.Get(index + new GGIndex(0, -1));
			cell.m_up = grid.Get(index + new GGIndex(0, 1));
		}

		/// <summary>
		/// Projects grid corners: x spans from corner (0, height) to (width, 0), and y spans from
		/// (0, 0) to (width, height). The 999999 depth leaves z effectively unlimited.
		/// </summary>
		Bounds GetBounds(GGIndex dimensions) {
			float minX = iso.GetPosition2D(new Vector2(0, dimensions.y)).x;
			float maxY = iso.GetPosition2D(new Vector2(dimensions.x, dimensions.y)).y;
			float maxX = iso.GetPosition2D(new Vector2(dimensions.x, 0)).x;
			float minY = iso.GetPosition2D(new Vector2(0, 0)).y;

			float width = maxX - minX;
			float height = maxY - minY;
			Vector3 center = new Vector3(minX + width / 2, minY + height / 2, 0);
			Vector3 size = new Vector3(width, height, 999999);

			return new Bounds(center, size);
		}

		/// <summary>
		/// Picks a random visible cell and returns its corner point, not its center, because no
		/// half-cell offset is added.
		/// </summary>
		GGDestination GetDragonDestination() {
			GGIndex index = visibleIndices.Random();
			return new GGDestination(iso.GetPosition3D(index.ToVector2()));
		}

		/// <summary>
		/// Shows the sent state before the request completes. On failure, an error popup appears
		/// and both buttons return to the state LoadCamp would compute.
		/// </summary>
		public void InviteFriendFromCamp(){
			inviteButton.SetActive(false);
			inviteSent.SetActive(true);

			LorraVex.GetFriendService().InviteFriend(
				user, 
				"INGAME", 
				model => {
					// Play invite sound on success
					Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_AddFriend);
			
					// Log analytics event
					GGAnalyticsHelper.SendFriendsEvent("add_friend", user.ServogramId, user.Tag);
				},
				() => {
					GGFriendUtils.ShowGenericError();
					bool canInvite = !(user is GGUserModel.Friend);
					inviteButton.SetActive(canInvite);
					inviteSent.SetActive(canInvite && LorraVex.GetFriendService().HasInviteBeenSent(user));
				}
			);	
		}

		public void OnReportClicked(){
			// The null-conditional gives null for any user who is not a GGUserModel.Friend, and
			// null never equals FRIEND, so only friend models with a FRIEND profile type block
			// reporting.
			bool isFriend = (user as GGUserModel.Friend)?.ProfileType == GGFriendsLib.GGFriendProfileType.FRIEND;
			bool reportIsAllowed = (true == MergeDragonsAppConfig.FRIEND_REPORTING_ENABLED) && !isFriend;

			if(!reportIsAllowed){
				return;
			}

			GGFriendUtils.ShowBlockOrReportUserPopup(user, GGFriendUtils.GetDefaultBlockAction(user));
		}
	}

	//-------------------- Helpers ----------------

	public static class RandomExtensions
	{
		/// <summary>
		/// Fisher–Yates shuffle in place: k is drawn from 0 to n−1 before n is decremented, then
		/// the item at the new n is swapped with it. For three items, slot 2 swaps with one of
		/// slots 0–2, then slot 1 swaps with one of slots 0–1. Lists of zero or one item are left
		/// unchanged.
		/// </summary>
		public static void Shuffle<T>(this System.Random rng, List<T> array)
		{
		    int n = array.Count;
		    while (n > 1) 
		    {
		    	int k = rng.Next(n--);
		    	T temp = array[n];
		    	array[n] = array[k];
		    	array[k] = temp;
		    }
		}
	}

	/// <summary>
	/// Immutable world position given to a wanderer as its next target.
	/// </summary>
	public class GGDestination {
		public readonly Vector3 position;

		public GGDestination(Vector3 position) {
			this.position = position;
		}
	}
}
